using System.Net.NetworkInformation;
using System.Collections.Generic;
using System.Linq;

namespace Velteto.TestSetControl.BusinessInfrastructure
{
    /// <summary>
    /// Contains basic information about an associated remote host.
    /// </summary>
    public class AssociationHostInfo : Freezable
    {
        /// <summary>
        /// Fields behind Freezable properties. Each may stay null when the information is not
        /// available.
        /// </summary>
        string hostName;
        string userName;
        IReadOnlyList<PhysicalAddress> macAddresses;

        /// <summary>
        /// Gets the network name of the host. Can be <c>NULL</c> if the information is not available.
        /// </summary>
        public string HostName
        {
            get { return this.hostName; }
            set { SetProperty(ref this.hostName, value); }
        }

        /// <summary>
        /// Gets the user name of the active user of the host. Can be <c>NULL</c> if the information is not available.
        /// </summary>
        public string UserName
        {
            get { return this.userName; }
            set { SetProperty(ref this.userName, value); }
        }
        
        /// <summary>
        /// Gets a list of all network hardware addresses of the host. Can be <c>NULL</c> if the information is not available.
        /// </summary>
        public IReadOnlyList<PhysicalAddress> MacAddresses
        {
            get { return this.macAddresses; }
			// Copies the list into a new array so later changes to the caller's list do not show
			// up here.
			set { SetProperty(ref this.macAddresses, value?.ToArray()); }
        }
    }
}
