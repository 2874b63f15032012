/*
 * Turns a dotted IPv4 string into one number whose order matches address order, so ranges can be
 * compared numerically.
 */
using System;
using System.Net.Sockets;

namespace TELRARA.Framework.Util
{
    /// <summary>
    /// ip的帮助类
    /// </summary>
    public static class IpHelper
    {
        #region 将ip地址转换为可以比较的数值

        public static long Ip2IpNumber(string ip)
        {
            if (string.IsNullOrEmpty(ip))
            {
                return 0;
            }
            string[] ipStep = ip.Split('.');
            if (ipStep.Length != 4)
            {
                return 0;
            }

            try
            {
                byte ipStep1 = Convert.ToByte(ipStep[0]);
                byte ipStep2 = Convert.ToByte(ipStep[1]);
                byte ipStep3 = Convert.ToByte(ipStep[2]);
                byte ipStep4 = Convert.ToByte(ipStep[3]);
                return 16777216L * ipStep1 + // 256 * 256 * 256
                          65536 * ipStep2 + // 256 * 256
                            256 * ipStep3 +
                                  ipStep4;
            }
            catch
            {
                return 0;
            }
        }

        #endregion
    }
}
