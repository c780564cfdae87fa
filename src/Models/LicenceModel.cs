/*
 * Plain data holder with four string fields for a package, its version, licence and attribution.
 */
using System;

namespace TrackPilotOrderUpload.Models
{
    internal class LicenceModel
    {
        public string Package { get; set; }
        public string Version { get; set; }
        public string Licence { get; set; }
        public string Attribution { get; set; }
    }
}
