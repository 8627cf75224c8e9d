/*
 * Byte-valued codes naming whether an item was added, inserted or removed.
 */
namespace Renrerio.ClassLibrary.SLDataStore
{
    public enum ActionEventType : byte
    {
        ItemAdded = 0x01,
        ItemInserted = 0x02,
        ItemRemoved = 0x10,
    }
}
