/*
 * Noesis user control whose constructor loads its XAML content through NoesisUnity.LoadComponent.
 */
namespace test2
{
    public class test2MainView : Noesis.UserControl
    {
        public test2MainView()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            NoesisUnity.LoadComponent(this);
        }
    }
}
