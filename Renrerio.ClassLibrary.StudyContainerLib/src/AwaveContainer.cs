/*
 * Holds one A-wave synopsis for an F-wave container. The constructor copies the record's item
 * index, group index, value, flags and timestamp into private fields and starts clean.
 * FwaveContainer.IsDirty checks this object's IsDirty.
 */
using Renrerio.DataContracts;
using System;
using System.ComponentModel;

namespace Renrerio.ClassLibrary.StudyContainerLib
{
    public class AwaveContainer : INotifyPropertyChanged
    {
        private FwaveContainer parent;
        private bool isDirty;
        private byte itemIndex;
        private byte instanceId;
        private double latency;
        private FwaveFlags flags;
        private byte[] timestamp;

        public event PropertyChangedEventHandler PropertyChanged;

        public AwaveContainer(PropertyRecord awRecord, FwaveContainer parent)
        {
            this.parent = parent;
            itemIndex = awRecord.ItemIndex;
            instanceId = awRecord.GroupIndex;
            latency = awRecord.DataValue;
            flags = (FwaveFlags)awRecord.Flags;
            timestamp = awRecord.Timestamp;
            IsDirty = false;
        }

        public bool IsDirty
        {
            get
            {
                return isDirty;
            }

            // Only code in this class can change the flag.
            private set { isDirty = value; }
        }
    }
}
