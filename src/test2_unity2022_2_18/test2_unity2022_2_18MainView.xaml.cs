/*
 * Noesis user control that loads its XAML-defined content in the constructor via
 * NoesisUnity.LoadComponent.
 */
namespace test2_unity2022_2_18
{
    public class test2_unity2022_2_18MainView : Noesis.UserControl
    {
        public test2_unity2022_2_18MainView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            NoesisUnity.LoadComponent(this);
        }
    }
}
