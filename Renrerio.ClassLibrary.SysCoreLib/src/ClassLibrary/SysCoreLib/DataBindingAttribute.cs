/*
 * Attribute usable only on properties, holding a column name that is given in the constructor and
 * can be changed afterwards through Column.
 */
using System;
using System.Runtime.InteropServices;

namespace Renrerio.ClassLibrary.SysCoreLib
{
    /// <summary>
    /// Hidden from COM callers, unlike UnixUtcTime, which is COM-visible.
    /// </summary>
    [ComVisible(false)]
    [AttributeUsage(AttributeTargets.Property)]
    public class DataBindingAttribute : Attribute
    {
        private string column;

        public DataBindingAttribute(string column)
        {
            this.column = column;
        }

        public string Column
        {
            get
            {
                return column;
            }
            set
            {
                column = value;
            }
        }
    }
}
