namespace LanviRia.Classes
{
    using System.Windows.Forms;

    // custom object for listbox item
    public class MyListBoxItem
    {
        public string Text;
        public string Value;

        // override ToString()
        public override string ToString()
        {
            return Text;
        }
    }
}
