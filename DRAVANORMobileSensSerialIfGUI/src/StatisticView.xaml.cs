/*
 * WPF user control with no logic beyond loading its XAML layout.
 */
using System.Windows.Controls;

namespace DRAVANOR.MobileSens.SerialIf.GUI
{
    public partial class StatisticView : UserControl
    {
        public StatisticView()
        {
            InitializeComponent();
        }
    }
}
