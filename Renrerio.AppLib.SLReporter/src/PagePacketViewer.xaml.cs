/*
 * Builds a packet viewer. On load it adds a tree with a top node and three child nodes. It fills
 * one shared list of property rows, shown in the data grid, by reflecting over the map's product
 * packet, then the device packet of the map's element at index 0, then that element itself, in
 * that order.
 */
using Renrerio.ClassLibrary.SLPacketLib;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Renrerio.AppLib.SLReporter
{
    /// <summary>
    /// Interaction logic for PagePacketViewer.xaml
    /// </summary>
    public partial class PagePacketViewer : Page
    {
        private MemoryMap map;

        public PagePacketViewer(MemoryMap map)
        {
            InitializeComponent();

            this.map = map;

            this.Loaded += PagePacketViewer_Loaded;
        }

        private void PagePacketViewer_Loaded(object sender, RoutedEventArgs e)
        {
            TreeViewItem tviPacket = new TreeViewItem();
            tviPacket.Header = FindResource("m_HeaderTopItem");
            tviPacket.Foreground = Brushes.Blue;
            // The top node carries the whole map in its Tag, while each child node's Tag is set
            // separately below.
            tviPacket.Tag = map;
            tviPacket.IsExpanded = true;
            tvPackets.Items.Add(tviPacket);

            List<PropertyItem> listProp = new List<PropertyItem>();

            // Product packet
            TreeViewItem tviProductPacket = new TreeViewItem();
            tviProductPacket.Header = FindResource("m_HeaderProductItem");
            tviProductPacket.Tag = listProp;
            tviPacket.Items.Add(tviProductPacket);
            PopulateProperties(map.PktProduct, listProp);

            // Device packet
            TreeViewItem tviDevicePacket = new TreeViewItem();
            tviDevicePacket.Header = FindResource("m_HeaderDeviceItem");
            // The Tag holds listProp.Count before the device rows are appended, which is the index
            // of the first device row; for example, a product packet that yielded 5 rows gives 5.
            tviDevicePacket.Tag = listProp.Count;
            tviPacket.Items.Add(tviDevicePacket);
            PopulateProperties(map[0].PktDevice, listProp);

            TreeViewItem tviTestPacket = new TreeViewItem();
            tviTestPacket.Header = FindResource("m_HeaderTvItem");
            tviTestPacket.Tag = listProp.Count;
            tviPacket.Items.Add(tviTestPacket);
            PopulateProperties(map[0], listProp);

            // Set data grid items
            dgClass.ItemsSource = listProp;
        }

        /// <summary>
        /// Appends one row per public property whose current value is a byte, short, ushort, int,
        /// uint, string, float, double, decimal or DateTime. Properties of any other type are
        /// skipped, and so are null values, because an is test is false for null.
        /// </summary>
        private void PopulateProperties(object obj, List<PropertyItem> props)
        {
            var type = obj.GetType();
            var isFirst = true;

            foreach (PropertyInfo prop in type.GetProperties())
            {
                var item = new PropertyItem();
                item.Object = map.PktProduct;

                // isFirst is cleared only when a row is actually added, so the type name lands on
                // the first added row; if the first property holds a nested object, the next
                // simple property gets the name.
                if (isFirst)
                    item.PktName = type.Name;
                else
                    item.PktName = string.Empty;

                item.Name = prop.Name;
                var value = prop.GetValue(obj, null);
                if (value is byte || value is short || value is ushort || value is int || value is uint || value is string || value is float || value is double || value is decimal || value is System.DateTime)
                {
                    if (value != null)
                        item.Value = value.ToString();

                    props.Add(item);

                    isFirst = false;
                }
            }
        }
    }
}
