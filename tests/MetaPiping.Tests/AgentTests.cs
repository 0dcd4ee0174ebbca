using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using MetaPiping;
using Obdanix.Agent;
using Obdanix.SDK;
using OpenAI_API.Chat;
using OpenAI_API.Models;
using Xunit;

namespace MetaPiping.Tests
{
    // The chat agent's client, made from its settings as the chat page's controller makes it, asking
    // the local chat stand-in server that the test starts.
    public class AgentTests : TestHost
    {
        private readonly MainViewModel host;

        public AgentTests() : base("agent")
        {
            host = NewHost();
            host.Initialize();
        }

        [Fact]
        public async Task QuestionIsAnsweredThroughTheClient()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _ = Task.Run(() => ChatServer.Program.Main(new[] { "--port", port.ToString() }));

            IObdanixSettingsController settings = host.GetSettingsController();
            settings.SetSettingValue(ChatGPTController.SettingFamily, ChatGPTController.KeySetting, "key", ControlType.File);
            settings.SetSettingValue(ChatGPTController.SettingFamily, ChatGPTController.EndpointSetting, "http://127.0.0.1:" + port + "/{0}/{1}", ControlType.File);
            var api = ChatGPTController.CreateApi(host);

            var answer = new StringBuilder();
            var request = new ChatRequest { Model = Model.ChatGPTTurbo, MaxTokens = 256, Messages = new[] { new ChatMessage(ChatMessageRole.User, "How is a pipe drawn?") } };
            for (int attempt = 0; ; attempt++)
            {
                try { await api.Chat.StreamChatAsync(request, result => answer.Append(result.ToString())); break; }
                catch (Exception) when (attempt < 50) { await Task.Delay(100); }
            }
            Assert.Contains("How is a pipe drawn?", answer.ToString());
        }

        [Fact]
        public void WithoutAKeyTheChatIsUnavailable()
        {
            Assert.Null(ChatGPTController.CreateApi(host));
        }
    }
}
