/*
 * Drives WCR_Proxy end to end against the WcrServer process that WcrServerFixture starts.
 * SetDevice sets the device IDs and the OEM public folder through environment variables before
 * each trigger. Trigger turns the callback into a blocking wait, so each test checks bSuccess and
 * wcrRespType of one answer. The server's printed request lines show whether a request went out
 * and with which query. The content-check test answers from its own HttpListener, one body per
 * trigger.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using CurrencyWCR;
using WidgetContentRouter;
using Xunit;

namespace Tests
{
    public class CurrencyWCRTests : IClassFixture<WcrServerFixture>
    {
        private readonly WcrServerFixture m_Server;

        public CurrencyWCRTests(WcrServerFixture server)
        {
            m_Server = server;
        }

        /// <summary>
        /// Sets the device's IDs and an OEM public folder whose Converter.xml names url (none when null).
        /// </summary>
        private static void SetDevice(string mid, string sku, string cid, string url)
        {
            // A null argument deletes the variable, which is how these tests model a device that
            // lacks that ID.
            Environment.SetEnvironmentVariable("BRARIBEX_MODEL_ID", mid);
            Environment.SetEnvironmentVariable("BRARIBEX_SKU_ID", sku);
            Environment.SetEnvironmentVariable("BRARIBEX_CID", cid);
            // Each call makes a fresh empty folder, so with url null there is no Converter.xml at
            // all rather than one left by an earlier test.
            string dir = Directory.CreateTempSubdirectory().FullName;
            if (url != null)
            {
                File.WriteAllText(Path.Combine(dir, "Converter.xml"),
                    "<customization name=\"Converter\" version=\"1\"><string name=\"WCR_URL\" value=\"" + url + "\"/></customization>");
            }
            Environment.SetEnvironmentVariable("BRARIBEX_OEM_PUBLIC", dir);
        }

        private static WCRProxyResponseEventArgs Trigger()
        {
            TaskCompletionSource<WCRProxyResponseEventArgs> tcs = new TaskCompletionSource<WCRProxyResponseEventArgs>();
            // TrySetResult keeps a second callback from throwing, and only the first answer is
            // used.
            WCR_Proxy.GetInst().TriggerWCR((s, e) => tcs.TrySetResult((WCRProxyResponseEventArgs)e));
            // Waits up to 30 seconds, so a callback that never comes fails the test instead of
            // hanging it.
            Assert.True(tcs.Task.Wait(30000), "no callback");
            return tcs.Task.Result;
        }

        [Fact]
        public void TriggerWCR_GivesCheckedContentForThisDevice()
        {
            SetDevice("M7", "SKU1", "CID__002", m_Server.Prefix + "wcr");

            WCRProxyResponseEventArgs resp = Trigger();

            Assert.True(resp.bSuccess);
            Assert.Equal(WCRRespType.RespOK, resp.wcrRespType);
            Assert.Contains("http://api.example.org/rates/convert", resp.szContent);
            // The server prints the method, raw URL and status, so this line proves the query
            // carried mid, sku and cid in that order.
            Assert.True(m_Server.Printed("GET /wcr?mid=M7&sku=SKU1&cid=CID__002 -> 200"));
        }

        [Fact]
        public void TriggerWCR_WithoutDeviceInfo_SendsNothing()
        {
            // The server prints one line per request, so an unchanged count after both triggers
            // shows that no request was sent.
            int lines = m_Server.LineCount;
            foreach (string sku in new[] { null, "SKU1" })
            {
                // No ID at all, then an ID missing.
                SetDevice(sku == null ? null : "M7", null, sku == null ? null : "CID__001", m_Server.Prefix + "wcr");
                Assert.False(Trigger().bSuccess);
            }
            Assert.Equal(lines, m_Server.LineCount);
        }

        [Fact]
        public void TriggerWCR_ReportsNotFound()
        {
            // An unknown device, then no Converter.xml to name the server.
            foreach (string url in new[] { m_Server.Prefix + "wcr", null })
            {
                // When url is null the cid is one the server knows, so NotFound can only come from
                // the missing WCR_URL.
                SetDevice("M7", "SKU1", url == null ? "CID__001" : "UNKNOWN", url);
                WCRProxyResponseEventArgs resp = Trigger();
                Assert.False(resp.bSuccess);
                Assert.Equal(WCRRespType.NotFound, resp.wcrRespType);
            }
        }

        [Fact]
        public void TriggerWCR_RejectsContentThatFailsTheCheck()
        {
            // The hash of the real convertcurrency address sent with another address, content
            // without urls, and content that isn't JSON.
            string prefix = "http://127.0.0.1:" + WcrServerFixture.FreePort() + "/";
            // A separate listener on another free port serves the three bodies, because the
            // fixture's server would answer with a hash that matches.
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            SetDevice("M7", "SKU1", "CID__001", prefix + "wcr");
            foreach (string content in new[] { "{\"urls\":[{\"convertcurrency\":\"http://other.example.com/convert\"}],\"hash\":\"171719946fd2ccf57ff179fdeefc34c6\"}",
                "{\"hash\":\"171719946fd2ccf57ff179fdeefc34c6\"}", "not json" })
            {
                // The task takes a single request, so each pass of the loop expects Trigger to
                // make exactly one.
                Task.Run(() =>
                {
                    HttpListenerContext ctx = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(content);
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                });

                WCRProxyResponseEventArgs resp = Trigger();

                Assert.False(resp.bSuccess);
                // RespOK with bSuccess false means that the download worked and only the content
                // check failed.
                Assert.Equal(WCRRespType.RespOK, resp.wcrRespType);
            }
            listener.Stop();
        }

        [Fact]
        public void ParseJSON_FillsTheMessage()
        {
            ResponseMessage msg;
            // Only convertcurrency from the first urls entry is expected in Urls; getquotes is not
            // kept.
            WCR_Proxy.GetInst().ParseJSON("{\"logo1\":\"l1\",\"logo2\":\"l2\",\"string1\":\"s1\",\"string2\":\"s2\",\"string3\":\"s3\","
                + "\"link1\":\"k1\",\"link2\":\"k2\",\"urls\":[{\"getquotes\":\"q\",\"convertcurrency\":\"cc\"}],\"hash\":\"h\"}", out msg);

            Assert.Equal(new[] { "l1", "l2", "s1", "s2", "s3", "k1", "k2", "h" },
                new[] { msg.Logo1, msg.Logo2, msg.String1, msg.String2, msg.String3, msg.Link1, msg.Link2, msg.Hash });
            Assert.Equal(new[] { "cc" }, msg.Urls);
        }
    }
}
