using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace JalvoFen.ixrabex.ztb.bean
{
    /// <summary>
    /// The answer of every js* method. The names are fixed so that ToolsUtils.toJson (camelCase)
    /// and JsonConvert.SerializeObject give the page the same keys; values set with Add stand
    /// beside them under their own names.
    /// </summary>
    public class RetMsgBean
    {
        [JsonProperty("stat")]
        public int Stat { get; set; }
        [JsonProperty("errcode")]
        public String Errcode { get; set; }
        [JsonProperty("msg")]
        public String Msg { get; set; }
        [JsonProperty("data")]
        public object Data { get; set; }
        [JsonExtensionData]
        private IDictionary<String, object> values = new Dictionary<String, object>();

        public static RetMsgBean init()
        {
            RetMsgBean bean = new RetMsgBean();
            bean.Stat = 0;
            bean.Errcode = "";
            bean.Msg = "";
            return bean;
        }

        public void Msg_OK()
        {
            Msg_OK("操作成功");
        }

        public void Msg_OK(String msg)
        {
            Stat = 1;
            Msg = msg;
        }

        public void Msg_ERR(String msg)
        {
            Stat = 0;
            Msg = msg;
        }

        public void Add(String key, object value)
        {
            values[key] = value;
        }
    }
}
