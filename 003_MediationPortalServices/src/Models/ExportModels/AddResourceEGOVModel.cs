/*
 * Four-member payload that pairs api_key and resource_uri with extension_format and a data object
 * of any type.
 */
namespace MediationPortal.Services.Models.ExportModels
{
    public class AddResourceEGOVModel
    {
        public string api_key { get; set; }
        public string resource_uri { get; set; }
        public string extension_format { get; set; }
        public object data { get; set; }
    }
}
