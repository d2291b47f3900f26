/*
 * Tests WidgetContentRouter directly. Request subscribes a handler to OnWCRDownloadFinished, sends
 * one RequestMessage and waits up to 30 seconds for the body and the response type. The handler is
 * removed in finally because GetInstance hands out one shared router, and a leftover handler would
 * go on receiving later tests' answers.
 */
using System;
using System.Threading.Tasks;
using WidgetContentRouter;
using Xunit;

namespace Tests
{
    public class RouterTests : IClassFixture<WcrServerFixture>
    {
        private readonly WcrServerFixture m_Server;

        public RouterTests(WcrServerFixture server)
        {
            m_Server = server;
        }

        private static Tuple<string, WCRRespType> Request(string url, string cid, string pty = null)
        {
            TaskCompletionSource<Tuple<string, WCRRespType>> tcs = new TaskCompletionSource<Tuple<string, WCRRespType>>();
            WidgetContentRouter.WidgetContentRouter.Delegate_WCRDownload handler = (body, type) => tcs.TrySetResult(Tuple.Create(body, type));
            WidgetContentRouter.WidgetContentRouter router = WidgetContentRouter.WidgetContentRouter.GetInstance();
            router.OnWCRDownloadFinished += handler;
            try
            {
                router.RequestMessage(new RequestMessage { URL = url, Mid = "7", Sku = "A1", Cid = cid, Pty = pty });
                Assert.True(tcs.Task.Wait(30000), "no answer");
                return tcs.Task.Result;
            }
            finally
            {
                router.OnWCRDownloadFinished -= handler;
            }
        }

        [Fact]
        public void RequestMessage_SendsQueryAndRaisesBody()
        {
            Tuple<string, WCRRespType> result = Request(m_Server.Prefix + "wcr", "CID__001", "x");

            Assert.Equal(WCRRespType.RespOK, result.Item2);
            Assert.Contains("http://api.example.com/finance/convertcurrency", result.Item1);
            // Pty is optional; when it is set, it is expected as a fourth query parameter after
            // cid.
            Assert.True(m_Server.Printed("GET /wcr?mid=7&sku=A1&cid=CID__001&pty=x -> 200"));
        }

        [Fact]
        public void RequestMessage_ReportsNotFound()
        {
            // Unknown cid (404), a server that isn't there, and no URL.
            string unreachable = "http://127.0.0.1:" + WcrServerFixture.FreePort() + "/wcr";
            // A 404 for an unknown cid, a port with no listener and a null URL must all give an
            // empty body with NotFound.
            foreach (string url in new[] { m_Server.Prefix + "wcr", unreachable, null })
            {
                Assert.Equal(Tuple.Create("", WCRRespType.NotFound), Request(url, "UNKNOWN"));
            }
        }
    }
}
