/*
 * Root object deserialized from the configuration XML, holding the optional input mailbox and the
 * partner list.
 */
namespace SidexisSlidaConfiguration.Serialized {
    using System.Collections.Generic;
    using System.Xml.Schema;
    using SidexisSlidaConfiguration.Exceptions;
    using log4net;

    public class SlidaConfiguration {
        private List<CommunicationPartner> _communicationPartners;
        public SlidaMailbox InMailbox { get; set; }

        /// <summary>
        /// Created lazily so the getter never returns null, even when the XML has no partners or
        /// null was assigned.
        /// </summary>
        public List<CommunicationPartner> CommunicationPartners {
            get {
                if (_communicationPartners == null) {
                    _communicationPartners = new List<CommunicationPartner>();
                }
                return _communicationPartners;
            }
            set { _communicationPartners = value; }
        }
    }
}
