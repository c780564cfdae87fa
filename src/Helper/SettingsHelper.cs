/*
 * Loads and saves per-user settings as a JSON file one folder above the running assembly, and
 * picks the service endpoints from the application settings. UseSettings reads the file or falls
 * back to an empty object, UpdateSettings writes it back as indented camelCase, and BackupSettings
 * chains the two. Endpoints start from a production or development pair chosen by the version
 * string, with an optional API URL override.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using TrackPilotOrderUpload.Models;

namespace TrackPilotOrderUpload.Helper
{
    public class SettingsHelper
    {
        /// <summary>
        /// Rewrites the file in normalized form; if none exists it creates one with both values
        /// null.
        /// </summary>
        public static void BackupSettings()
        {
            var settings = UseSettings();
            
            UpdateSettings(settings);
        }

        public static void UpdateSettings(UserSettings userSettings)
        {
            var path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\..\userSettings.json";

            var jsonString = JsonConvert.SerializeObject(new UserSettings
                    {
                        ApiToken = userSettings.ApiToken,
                        OrderPath = userSettings.OrderPath
                    }, Formatting.Indented,
                new JsonSerializerSettings
                {
                    ContractResolver = new DefaultContractResolver
                    {
                        NamingStrategy = new CamelCaseNamingStrategy()
                    }
                });

            File.WriteAllText(path, jsonString);
        }

        public static UserSettings UseSettings()
        {
            if (File.Exists(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\..\userSettings.json"))
            {
                var json = File.ReadAllText(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\..\userSettings.json");
                
                // Json.NET matches names case-insensitively by default, so the camelCase keys
                // written by UpdateSettings map back onto the properties.
                return JsonConvert.DeserializeObject<UserSettings>(json);
            }

            return new UserSettings();
        }

        public static AppUrls GetAppUrls()
        {
            var appUrls = GetDefaultAppUrls();

            // A set ApiUrl setting points the upload at another order service.
            if (!string.IsNullOrEmpty(Properties.Settings.Default.ApiUrl))
                appUrls.ApiUrl = Properties.Settings.Default.ApiUrl;

            return appUrls;
        }

        private static AppUrls GetDefaultAppUrls()
        {
            // Contains is case-sensitive here, so only a lowercase "dev" in the version selects
            // the development endpoints.
            if (!Properties.Settings.Default.AppVersion.Contains("dev"))
                return new AppUrls
                {
                    ApiUrl = "https://api.orderservice.example/v1/orders/bulk",
                    RepoUrl = "https://github.com/example-vendor/OrderUploadToolInstallationFiles"
                };
            
            return new AppUrls
            {
                ApiUrl = "https://development.api.orderservice.example/v1/orders/bulk",
                RepoUrl = "https://github.com/example-vendor/OrderUploadToolInstallationFilesDev"
            };
        }
    }
}
