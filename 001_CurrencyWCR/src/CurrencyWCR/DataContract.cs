/*
 * Describes the JSON shape of a content-router response and provides a generic helper that turns a
 * JSON string into such objects. DataContractJsonSerializer maps each [DataMember] property to a
 * JSON key with the same name, so urls is read as an array of objects whose keys match the APIS
 * properties. WCR_Proxy.ParseJSON uses Deserialize to read a WCRResponse and then copies it into a
 * ResponseMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.Text;

namespace CurrencyWCR
{
    [DataContract]
    public class WCRResponse
    {
        [DataMember]
        public string logo1 { get; set; }
        [DataMember]
        public string logo2 { get; set; }
        [DataMember]
        public string string1 { get; set; }
        [DataMember]
        public string string2 { get; set; }
        [DataMember]
        public string string3 { get; set; }
        [DataMember]
        public string link1 { get; set; }
        [DataMember]
        public string link2 { get; set; }
        [DataMember]
        public List<APIS> urls { get; set; }
        [DataMember]
        public string hash { get; set; }
    }

    [DataContract]
    public class APIS
    {
        [DataMember]
        public string getquotes { get; set; }
        [DataMember]
        public string getchart { get; set; }
        [DataMember]
        public string getsymbol { get; set; }
        [DataMember]
        public string convertcurrency { get; set; }
    }

    public class JSONHelper
    {
        public static T Deserialize<T>(string json)
        {
            // This instance only supplies the runtime type for the serializer and is replaced by
            // the deserialized result; Activator.CreateInstance<T> requires T to have a public
            // parameterless constructor.
            T obj = Activator.CreateInstance<T>();
            MemoryStream ms = null;
            try
            {
                // Encoding.Unicode produces UTF-16 little-endian bytes, which the JSON reader can
                // detect and decode.
                ms = new MemoryStream(System.Text.Encoding.Unicode.GetBytes(json));
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(obj.GetType());
                obj = (T)serializer.ReadObject(ms);
            }
            finally
            {
                ms.Close();
                ms.Dispose();
            }
            return obj;
        }
    }
       
}
