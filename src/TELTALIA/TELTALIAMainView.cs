/*
 * A Noesis user control whose constructor loads its XAML component through
 * NoesisUnity.LoadComponent using a fixed path.
 */
using Noesis;
using UnityEngine;

namespace TELTALIA
{
    /// <summary>
    /// Interaction logic for TELTALIAMainView.xaml
    /// </summary>
    public class TELTALIAMainView : UserControl
    {
        public TELTALIAMainView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            NoesisUnity.LoadComponent(this, "/Volumes/dataSSD/UnityProjects/TELTALIA/test2 unity2022 2_18/Assets/TELTALIAMainView.xaml.cs");
        }
    }
}
