using System.Windows.Controls;
using Obdanix.SDK;
using OpenAI_API;

namespace Obdanix.Agent
{
    public partial class ChatGPTController
    {
        /// <summary>Settings family of the chat client: its key and the endpoint it calls.</summary>
        public const string SettingFamily = "Agent";
        public const string KeySetting = "API key";
        public const string EndpointSetting = "Endpoint";

        /// <summary>
        /// Puts a new chat page into the frame, wires its buttons and creates the client; the chat
        /// is available once a key is set.
        /// </summary>
        public ChatGPTController(IObdanixApplication aApplication, Frame aFrame)
        {
            _application = aApplication;
            _page = new ChatGPTPage();
            _page.OnSubmit += HandleSubmit;
            _page.OnStop += HandleStop;
            _page.OnClear += HandleClear;
            aFrame.Navigate(_page);
            _api = CreateApi(aApplication);
            _isAvailable = _api != null;
        }

        /// <summary>
        /// The client from the settings: the key, and the endpoint (an URL format with the version
        /// and the call as {0} and {1}) when one is set; null without a key.
        /// </summary>
        public static OpenAIAPI CreateApi(IObdanixApplication aApplication)
        {
            IObdanixSettingsController settings = aApplication.GetSettingsController();
            string key = settings?.GetSettingValue(SettingFamily, KeySetting) as string;
            if (string.IsNullOrEmpty(key))
                return null;
            var api = new OpenAIAPI(key);
            if (settings.GetSettingValue(SettingFamily, EndpointSetting) is string endpoint && endpoint != "")
                api.ApiUrlFormat = endpoint;
            return api;
        }
    }
}
