using System;
using System.Management;
using IXVEVO.SureRun.Ready.Logging;

namespace IXVEVO.SureRun.Ready.Wmi
{
    /// <summary>
    /// The activation state that the firmware reports.
    /// </summary>
    internal class BiosHepState
    {
        public HepActivationState ActivationState { get; set; } = HepActivationState.Deactivated;
    }

    /// <summary>
    /// Reads the firmware's HP_SureRun_HEP_State class from the firmware's WMI namespace.
    /// </summary>
    internal class HepWmiInterface
    {
        private const string Namespace = "\\\\.\\root\\HP\\InstrumentedBIOS";
        private const string StateQuery = "SELECT * FROM HP_SureRun_HEP_State";

        /// <summary>
        /// Returns GeneralFailure when the firmware has no instance of the class and
        /// WmiNotOperational when WMI itself cannot be queried; biosState then stays Deactivated.
        /// </summary>
        public GetHepStateReturnCode GetBiosHepState(out BiosHepState biosState)
        {
            biosState = new BiosHepState();
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    new ManagementScope(Namespace), new ObjectQuery(StateQuery));
                foreach (var o in searcher.Get())
                {
                    using var state = (ManagementObject) o;
                    biosState.ActivationState = (HepActivationState) Convert.ToUInt32(state["HepState"]);
                    return GetHepStateReturnCode.Success;
                }
                return GetHepStateReturnCode.GeneralFailure;
            }
            catch (Exception ex)
            {
                HpLogger.Log.Exception(ex, "HEP state could not be read through WMI");
                return GetHepStateReturnCode.WmiNotOperational;
            }
        }
    }
}
