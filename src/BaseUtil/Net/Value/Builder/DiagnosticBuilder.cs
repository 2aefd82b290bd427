/*
 * Makes the DebugInformation of a value or property from an owner name, an id generator (the
 * shared one when none is given) and an optional diagnostic hook, and writes it into creation
 * logs.
 */
using System.Text;
using BaseUtil.Net.Id;

namespace BaseUtil.Net.Value.Builder
{
    public class DiagnosticBuilder
    {
        #region Properties

        public string OwnerName { get; set; }

        /// <summary>
        /// Null means the shared ValueIDGeneratorSingleton.
        /// </summary>
        public IIdGenerator<int> IdGenerator { get; set; }

        public IDiagnosticHook DiagnosticHook { get; set; }

        #endregion

        #region Functions

        /// <summary>
        /// Takes a new id from the id generator.
        /// </summary>
        public DebugInformation Build(string debugName)
        {
            return Build((IdGenerator ?? ValueIDGeneratorSingleton.Instance).GetNext(), debugName);
        }

        public DebugInformation Build(int uniqueId, string debugName)
        {
            return new DebugInformation(uniqueId, OwnerName) { DebugName = debugName, Hook = DiagnosticHook };
        }

        public static void AppendCreationalDetails(StringBuilder stringBuilder, DebugInformation debugInformation)
        {
            stringBuilder.AppendLine($"Unique ID :  \"{debugInformation.UniqueID}\"");
            stringBuilder.AppendLine($"Owner :  \"{debugInformation.OwnerName}\"");
            stringBuilder.AppendLine($"Debug name :  \"{debugInformation.DebugName}\"");
            stringBuilder.AppendLine($"Diagnostic hook :  \"{debugInformation.Hook}\"");
        }

        #endregion
    }
}
