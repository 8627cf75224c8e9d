/*
 * Holds a name and value pair with a PktName string and an arbitrary object, without behaviour.
 */
using Renrerio.ClassLibrary.SLDataStore;

namespace Renrerio.AppLib.SLReporter
{
    public class PropertyItem
    {
        public string PktName { get; set; }

        public string Name { get; set; }
        public string Value { get; set; }
        
        public object Object { get; set; }
    }
}
