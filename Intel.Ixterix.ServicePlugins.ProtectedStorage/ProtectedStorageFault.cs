/*
 * Fault detail sent to clients inside a FaultException.
 */
using System.Runtime.Serialization;

namespace Intel.Ixterix.ServicePlugins.ProtectedStorage
{
    [DataContract(Name="ProtectedStorageFault")]
    public class ProtectedStorageFault
    {
        [DataMember]
        public string Message { get; set; }

        [DataMember]
        public string StackTrace { get; set; }

        /// <summary>
        /// Connect sets 1 when no RST array exists; other handlers leave 0.
        /// </summary>
        [DataMember]
        public int ErrorNumber { get; set; }
    }
}
