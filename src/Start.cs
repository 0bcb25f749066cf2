namespace LanviRia
{
    using Cobra.Common;
    using LanviRia.Wnd;

    // the plug-in's start: the host calls one entry per top dialog from its menu
    public static class Start
    {
        public static void ShowMailings()
        {
            new DlgMailings().ShowDialog(CobraMain.MainWindow);
        }

        public static void ShowForms()
        {
            new DlgForms().ShowDialog(CobraMain.MainWindow);
        }

        public static void ShowRemovalImport()
        {
            new DlgRemovalImport().ShowDialog(CobraMain.MainWindow);
        }

        public static void ShowSettings()
        {
            new DlgSettings().ShowDialog(CobraMain.MainWindow);
        }
    }
}
