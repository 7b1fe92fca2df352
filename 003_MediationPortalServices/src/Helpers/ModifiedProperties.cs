/*
 * Holds the column values of one audited entity before and after a change, keyed by column name.
 * GetModifiedProperties in MediationPortalEntitiesLoggable fills it.
 */
using System.Collections.Generic;
using System.Linq;

namespace MediationPortal.Services.Helpers
{
    public class ModifiedProperties
    {
        public ModifiedProperties()
        {
            Previous = new Dictionary<string, object>();
            Current = new Dictionary<string, object>();
        }

        public Dictionary<string, object> Previous { get; private set; }
        public Dictionary<string, object> Current { get; private set; }

        /// <summary>
        /// Takes the names from Previous when it has any, and otherwise from Current, so added
        /// entities still report their columns. An empty result means nothing changed.
        /// </summary>
        public IEnumerable<string> Changed
        {
            get
            {
                if (Previous.Count > 0)
                {
                    return Previous.Select(x => x.Key).ToArray();
                }
                return Current.Select(x => x.Key).ToArray();
            }
        }
    }
}
