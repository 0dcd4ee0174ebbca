// Stands in for the OpenAI chat-completion service that 029's agent (through the OpenAI_API 1.11
// client) calls, which can't be reached from here. It listens on 127.0.0.1 on the port given as
// `--port N` (or the CHAT_SERVER_PORT variable; 5057 otherwise) and answers
// POST {version}/chat/completions streamed as server-sent events ("stream": true, as the agent asks),
// with a reply that says it is a stand-in and repeats the last user message. It is no language model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;

namespace ChatServer
{
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            int port = 5057;
            string setting = Environment.GetEnvironmentVariable("CHAT_SERVER_PORT");
            int index = Array.IndexOf(args, "--port");
            if (index >= 0 && index + 1 < args.Length)
                setting = args[index + 1];
            if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port))
            {
                Console.Error.WriteLine($"Not a port number: {setting}");
                return 2;
            }

            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"Chat stand-in listening on http://127.0.0.1:{port}/");
            while (true)
            {
                HttpListenerContext context = await listener.GetContextAsync();
                _ = Task.Run(() => Handle(context));
            }
        }

        private static async Task Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                HttpListenerRequest request = context.Request;
                if (!request.Url.AbsolutePath.TrimEnd('/').EndsWith("/chat/completions", StringComparison.Ordinal))
                {
                    await WriteError(response, 404, "not_found", $"The stand-in answers only chat/completions, not {request.Url.AbsolutePath}.");
                    return;
                }
                if (request.HttpMethod != "POST")
                {
                    await WriteError(response, 405, "invalid_request_error", "Chat completions are asked for with POST.");
                    return;
                }

                JsonNode body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    try
                    {
                        body = JsonNode.Parse(await reader.ReadToEndAsync());
                    }
                    catch (JsonException e)
                    {
                        await WriteError(response, 400, "invalid_request_error", "The body is no JSON: " + e.Message);
                        return;
                    }
                }
                if (body?["messages"] is not JsonArray messages || messages.Count == 0)
                {
                    await WriteError(response, 400, "invalid_request_error", "The request has no messages.");
                    return;
                }

                string model = (string)body["model"] ?? "stand-in";
                string reply = Reply(messages);
                string id = "chatcmpl-standin-" + Guid.NewGuid().ToString("N");
                long created = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
                bool stream = body["stream"] is JsonValue s && s.TryGetValue(out bool b) && b;

                if (stream)
                    await WriteStream(response, id, created, model, reply);
                else
                    await WriteError(response, 400, "invalid_request_error", "The stand-in answers only streamed requests (\"stream\": true).");
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                try
                {
                    await WriteError(response, 500, "server_error", e.Message);
                }
                catch (Exception)
                {
                    // The answer was already under way; the connection is closed below.
                }
            }
            finally
            {
                response.Close();
            }
        }

        /// <summary>The stand-in's answer: what it is, and the last user message it was sent.</summary>
        private static string Reply(JsonArray messages)
        {
            JsonNode last = messages.LastOrDefault(m => (string)m?["role"] == "user") ?? messages.Last();
            return "This answer comes from a local stand-in for the chat service, not from a language model. "
                   + "Your last message was: \"" + TextOf(last?["content"]) + "\"";
        }

        /// <summary>A message's text: a plain string, or the text parts of a list of parts.</summary>
        private static string TextOf(JsonNode content)
        {
            if (content is JsonArray parts)
                return string.Join("\n", parts.Where(p => (string)p?["type"] == "text").Select(p => (string)p["text"]));
            return content is JsonValue value && value.TryGetValue(out string text) ? text : "";
        }

        /// <summary>Sends the reply word by word as chat.completion.chunk events, then [DONE].</summary>
        private static async Task WriteStream(HttpListenerResponse response, string id, long created, string model, string reply)
        {
            response.StatusCode = 200;
            response.ContentType = "text/event-stream";
            response.SendChunked = true;
            response.Headers["Cache-Control"] = "no-cache";
            List<string> pieces = SplitKeepingSpaces(reply);
            for (int i = 0; i < pieces.Count; i++)
            {
                var delta = new JsonObject();
                if (i == 0)
                    delta["role"] = "assistant";
                delta["content"] = pieces[i];
                var chunk = new JsonObject
                {
                    ["id"] = id,
                    ["object"] = "chat.completion.chunk",
                    ["created"] = created,
                    ["model"] = model,
                    ["choices"] = new JsonArray(new JsonObject
                    {
                        ["index"] = 0,
                        ["delta"] = delta,
                        ["finish_reason"] = i == pieces.Count - 1 ? "stop" : null,
                    }),
                };
                await WriteEvent(response, chunk.ToJsonString());
            }
            await WriteEvent(response, "[DONE]");
        }

        private static List<string> SplitKeepingSpaces(string text)
        {
            var pieces = new List<string>();
            int start = 0;
            for (int i = 1; i <= text.Length; i++)
            {
                if (i == text.Length || text[i - 1] == ' ')
                {
                    pieces.Add(text.Substring(start, i - start));
                    start = i;
                }
            }
            return pieces;
        }

        private static async Task WriteEvent(HttpListenerResponse response, string data)
        {
            byte[] bytes = Encoding.UTF8.GetBytes("data: " + data + "\n\n");
            await response.OutputStream.WriteAsync(bytes);
            await response.OutputStream.FlushAsync();
        }

        private static Task WriteError(HttpListenerResponse response, int status, string type, string message)
        {
            return WriteJson(response, status, new JsonObject
            {
                ["error"] = new JsonObject { ["message"] = message, ["type"] = type },
            });
        }

        private static async Task WriteJson(HttpListenerResponse response, int status, JsonNode json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToJsonString());
            response.StatusCode = status;
            response.ContentType = "application/json";
            response.ContentLength64 = bytes.Length;
            await response.OutputStream.WriteAsync(bytes);
        }
    }
}
