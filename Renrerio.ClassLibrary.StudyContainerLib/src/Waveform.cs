/*
 * Holds one waveform item: its time and voltage sample arrays, a latency, flags, item and group
 * indices, a timestamp and an untyped link. Only the Latency and Flags setters track edits, and
 * they mark the item dirty only when the value actually changes. The owner can reset IsDirty after
 * loading.
 */
using Renrerio.DataContracts;
using System;

namespace Renrerio.ClassLibrary.StudyContainerLib
{
    public class Waveform
    {
        private bool isDirty;
        private double latency;
        private FwaveFlags flags;
        private byte[] timestamp;

        /// <summary>
        /// A new item starts with no samples and no flags, a latency of 0, and a clean dirty flag.
        /// </summary>
        public Waveform()
        {
            Msec = null;
            Volts = null;
            Link = null;
            flags = FwaveFlags.None;
            timestamp = null;
        }

        public double Latency
        {
            get { return latency; }
            set
            {
                // Uses Equals, so assigning NaN over NaN counts as no change and leaves the dirty
                // flag alone.
                if (((Latency.Equals(value)) == false))
                {
                    latency = value;
                    isDirty = true;
                }
            }
        }

        public byte ItemIndex { get; set; }

        public byte GroupIndex { get; set; }

        public float[] Msec { get; set; }

        public float[] Volts { get; set; }

        public FwaveFlags Flags
        {
            get
            {
                return flags;
            }
            set
            {
                if ((Flags != (value)))
                {
                    flags = value;
                    isDirty = true;
                }
            }
        }

        public byte[] Timestamp
        {
            get { return timestamp; }
            set { timestamp = value; }
        }

        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        public object Link;
    }
}
