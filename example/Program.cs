/*
 * Reads Converter.xml through the customization library and prints its item tree, then asks
 * WCR_Proxy for the converter content and blocks until the callback has run. The callback parses
 * and prints the content only when bSuccess is true, and it signals the event whatever the
 * outcome, so Main returns only after the answer has been reported.
 */
using System;
using System.Threading;
using BRARIBEX.Customization;
using CurrencyWCR;

namespace Example
{
    /// <summary>
    /// Calls the libraries as the converter app does: reads the customization, then asks for the
    /// converter's content for this device.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            BRARIBEXCustomization cust = new BRARIBEXCustomization("Converter");
            CustResult result = cust.Init("Converter.xml");
            Console.WriteLine("Init: {0}, Name: {1}, Version: {2}", result, cust.Name, cust.Version);
            if (result == CustResult.SUCCESS)
            {
                PrintItems(cust.GetRootComposition(), "  ");
            }

            // Set in the callback on every path, so WaitOne below returns once an answer, good or
            // bad, has been printed.
            ManualResetEvent done = new ManualResetEvent(false);
            WCR_Proxy.GetInst().TriggerWCR(delegate(object sender, EventArgs e)
            {
                WCRProxyResponseEventArgs resp = (WCRProxyResponseEventArgs)e;
                Console.WriteLine("bSuccess: {0}, wcrRespType: {1}", resp.bSuccess, resp.wcrRespType);
                if (resp.bSuccess)
                {
                    ResponseMessage msg;
                    WCR_Proxy.GetInst().ParseJSON(resp.szContent, out msg);
                    Console.WriteLine("Logo1: {0}\nLogo2: {1}\nString1: {2}\nString2: {3}\nString3: {4}",
                        msg.Logo1, msg.Logo2, msg.String1, msg.String2, msg.String3);
                    Console.WriteLine("Link1: {0}\nLink2: {1}\nUrls: {2}\nHash: {3}",
                        msg.Link1, msg.Link2, string.Join(", ", msg.Urls), msg.Hash);
                }
                done.Set();
            });
            done.WaitOne();
        }

        /// <summary>
        /// Walks compositions depth first and adds two spaces of indent per level, so an int inside
        /// a root-level composition prints with four spaces.
        /// </summary>
        static void PrintItems(CustItemComposition comp, string strIndent)
        {
            foreach (CustItem item in comp.CustItems)
            {
                if (item.Type == CustItemType.COMPOSITION)
                {
                    Console.WriteLine("{0}composition {1}", strIndent, item.Name);
                    PrintItems((CustItemComposition)item, strIndent + "  ");
                }
                else
                {
                    // Every item that is not an int or a uint is taken as a string item, and the
                    // value is boxed to object so all three kinds share one variable.
                    object value = item is CustItemInt ? ((CustItemInt)item).Value
                        : item is CustItemUint ? ((CustItemUint)item).Value : (object)((CustItemString)item).Value;
                    Console.WriteLine("{0}{1} {2} = {3}", strIndent, item.Type.ToString().ToLower(), item.Name, value);
                }
            }
        }
    }
}
