/*
 * Serves embedded PNG images as static properties; each read builds a new Bitmap from the
 * assembly's manifest resource stream.
 */
namespace LanviRia.Properties {
    using System.Drawing;

    // the dialogs' images, embedded from Properties/Images (blank placeholders)
    internal class Resources {

        internal static Bitmap Reports {
            get { return GetImage("Reports"); }
        }

        internal static Bitmap Unsubscribe {
            get { return GetImage("Unsubscribe"); }
        }

        private static Bitmap GetImage(string aName) {
            // For example, "Reports" resolves to LanviRia.Properties.Images.Reports.png.
            return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("LanviRia.Properties.Images." + aName + ".png"));
        }//GetImage
    }
}
