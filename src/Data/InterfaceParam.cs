/*
 * Holds one interface configuration as GetInterfaceParam builds it from a POS_INTERFACE row. Id,
 * Name, Url, Appkey, Appsecret and Val1 to Val5 come from the row, while FDBH is the requested
 * store number. GetInterfaceParam sets neither SKTNO nor ChannelCode. UpateInterfaceParam writes
 * its token into the VAL1 column and its time value into VAL2.
 */
using System;

namespace BelmeTra.Data
{
    public class InterfaceParam
    {
        private string sktno;
        private string fdbh;
        private int id;
        private String name;
        private String url;
        private String appkey;
        private String appsecret;

        private String channelCode;
        private String val1;
        private String val2;
        private String val3;
        private String val4;
        private String val5;
        public int Id
        {
            get { return id; }
            set { id = value; }
        }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        public string Url
        {
            get { return url; }
            set { url = value; }
        }
        public string Appkey
        {
            get { return appkey; }
            set { appkey = value; }
        }
        public string Appsecret
        {
            get { return appsecret; }
            set { appsecret = value; }
        }
        /// <summary>
        /// 渠道码
        /// </summary>
        public string ChannelCode
        {
            get { return channelCode; }
            set { channelCode = value; }
        }
        /// <summary>
        /// Reads and writes through Val2, so both properties share the val2 field and setting one
        /// changes the other.
        /// </summary>
        public string ValieTime
        {
            get { return Val2; }
            set { Val2 = value; }
        }
        public string FDBH
        {
            get { return fdbh; }
            set { fdbh = value; }
        }
        public string SKTNO
        {
            get { return sktno; }
            set { sktno = value; }
        }
        public string Val1
        {
            get { return val1; }
            set { val1 = value; }
        }
        public string Val2
        {
            get { return val2; }
            set { val2 = value; }
        }
        public string Val3
        {
            get { return val3; }
            set { val3 = value; }
        }
        public string Val4
        {
            get { return val4; }
            set { val4 = value; }
        }
        public string Val5
        {
            get { return val5; }
            set { val5 = value; }
        }

    }
}
