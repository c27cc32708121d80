/*
 * Message is built from the stored mailbox filename each time it is read, since the base
 * constructor receives no message text.
 */
namespace SidexisSlidaConfiguration.Exceptions {
    public class MailboxFileAlreadyExistsException : CustomizedException {
        private string _mailboxFilename;

        public MailboxFileAlreadyExistsException(string mailboxFilename,int errorCode) : base(errorCode) {
            _mailboxFilename = mailboxFilename;
        }

        public override string Message {
            get { return string.Format("Filename {0} already exists in SifileDb.ini", _mailboxFilename); }
        }
    }
}
