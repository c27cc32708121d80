/*
 * Input mailbox settings; MailboxCreator skips each null property, leaving its stored value
 * unchanged.
 */
namespace SidexisSlidaConfiguration.Serialized {
    public class SlidaMailbox {
        public string MailboxFile { get; set; }
        public bool? SingleOrderAccept { get; set; }
        public bool? OrdersCanBeAcceptedHere { get; set; }
        public bool? AcceptOrdersAfterPatientLogin { get; set; }
    }
}
