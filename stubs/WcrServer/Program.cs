// Stand-in for the widget content server, which can't be had here. It listens on the prefix given
// as its argument (http://127.0.0.1:8642/ when none is given). A GET with mid, sku and cid answers
// 200 with the content.json entry of that cid and its hash; a missing parameter or an unknown cid
// answers 404. It prints a line per request.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace WcrServer
{
    public class Program
    {
        public static void Main(string[] args)
        {
            string strPrefix = args.Length > 0 ? args[0] : "http://127.0.0.1:8642/";
            JsonObject content = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "content.json"))).AsObject();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(strPrefix);
            listener.Start();
            Console.WriteLine("Listening on " + strPrefix);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                HttpListenerResponse response = context.Response;
                string strCid = request.QueryString["cid"];

                JsonNode entry = null;
                if (request.HttpMethod == "GET" && !string.IsNullOrEmpty(request.QueryString["mid"])
                    && !string.IsNullOrEmpty(request.QueryString["sku"]) && !string.IsNullOrEmpty(strCid))
                {
                    content.TryGetPropertyValue(strCid, out entry);
                }

                if (entry == null)
                {
                    response.StatusCode = 404;
                }
                else
                {
                    // The hash lets the client check the convertcurrency address it is given.
                    JsonObject answer = entry.DeepClone().AsObject();
                    string strBefore = "YOUR_SALT_HERE+convertcurrency" + (string)answer["urls"][0]["convertcurrency"];
                    answer["hash"] = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(strBefore)));

                    byte[] body = Encoding.UTF8.GetBytes(answer.ToJsonString());
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                Console.WriteLine("{0} {1} -> {2}", request.HttpMethod, request.RawUrl, response.StatusCode);
                response.Close();
            }
        }
    }
}
