/*
 * User settings stored by data-contract serialization; each DataMember property is part of the
 * saved data.
 */
using System.Runtime.Serialization;
using System.Waf.Applications.Services;

namespace Velteto.CmcSwift.Applications.Properties
{
    [DataContract]
    public sealed class AppSettings : UserSettingsBase
    {
        [DataMember]
        public string AssociationAddress { get; set; }

        [DataMember]
        public bool IsDebugMode { get; set; }

        [DataMember]
        public bool IsInternalMode { get; set; }

        [DataMember]
        public bool IsSafetyEnabled { get; set; }

        [DataMember]
        public bool IsCeipEnabled { get; set; }

        /// <summary>
        /// Only the CEIP flag gets a non-default starting value; the other flags stay false and the
        /// address stays null.
        /// </summary>
        protected override void SetDefaultValues()
        {
            IsCeipEnabled = true;
        }
    }
}
