/*
 * Fills the licences window's list in code with one entry per bundled package, giving its name,
 * attribution, licence and version.
 */
using System.Windows;
using TrackPilotOrderUpload.Models;

namespace TrackPilotOrderUpload
{
    public partial class Licences : Window
    {
        public Licences()
        {
            // Must run before the Items.Add calls, since it creates the named list they fill.
            InitializeComponent();

            licences.Items.Add(new LicenceModel()
            {
                Package = "ChoETL",
                Attribution = "Copyright (c) 2017 Cinchoo",
                Licence = "MIT",
                Version = "2.0.0.12"
            });
            licences.Items.Add(new LicenceModel()
            {
                Package = "Newtonsoft.Json",
                Attribution = "James Newton-King",
                Licence = "MIT",
                Version = "13.0.1"
            });
            licences.Items.Add(new LicenceModel()
            {
                Package = "Clowd.Squirrel",
                Attribution = "Anaïs Betts, Caelan Sayler, GitHub, others",
                Licence = "MIT",
                Version = "2.8.15-pre"
            });
        }
    }
}
