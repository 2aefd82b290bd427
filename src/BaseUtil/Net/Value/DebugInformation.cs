/*
 * Identifies a value or property for logs and diagnostics: a unique id, the owner that created it,
 * its debug name and namespace, and an optional hook called around each write.
 */
namespace BaseUtil.Net.Value
{
    public class DebugInformation
    {
        #region Properties

        public int UniqueID { get; }

        public string OwnerName { get; set; }

        public string DebugName { get; set; }

        public string NameSpace { get; set; }

        public IDiagnosticHook Hook { get; set; }

        /// <summary>
        /// The namespace, owner and debug name that are set, joined by dots, then the id; for
        /// example "Motion.Init.Speed#12".
        /// </summary>
        public string FullName
        {
            get
            {
                var parts = new System.Collections.Generic.List<string>();
                foreach (var part in new[] { NameSpace, OwnerName, DebugName })
                {
                    if (!string.IsNullOrEmpty(part)) parts.Add(part);
                }
                return $"{string.Join(".", parts)}#{UniqueID}";
            }
        }

        #endregion

        #region Construction

        public DebugInformation(int uniqueId, string ownerName)
        {
            UniqueID = uniqueId;
            OwnerName = ownerName;
        }

        #endregion

        #region Functions

        public override string ToString()
        {
            return FullName;
        }

        #endregion
    }
}
