/*
 * Maps between enum member names and their integer values, with lookups specialized for the
 * USB_CMD, CAN and DEVICE enums. getEnumDic builds a name-to-value dictionary, and each
 * specialized lookup rebuilds it on every call. Value lookups return two uppercase hex digits. Key
 * lookups parse a hex string and return the first name whose value matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElneLia.Common;

namespace ElneLia.Utils
{
    public static class EnumHelper
    {
        /// <summary>
        /// 根据状态返回枚举名
        /// </summary>
        /// <typeparam name="T">枚举类型</typeparam>
        /// <param name="status">状态</param>
        /// <returns></returns>
        public static string GetEnumName<T>(this int status)
        {
            // Returns null when status matches no member of T; a T that is not an enum throws
            // ArgumentException.
            return Enum.GetName(typeof(T), status);
        }


        /// <summary>
        /// 获取指定枚举类型的元素名称数组
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static string[] GetNamesArr<T>()
        {
            return Enum.GetNames(typeof(T));
        }

        /// <summary>
        /// 获取指定枚举类型的Key-Value键值对集合
        /// </summary>
        /// <typeparam name="T">指定的枚举类型</typeparam>
        /// <returns></returns>
        public static Dictionary<string, int> getEnumDic<T>()
        {
            // Each name maps to its value read back in decimal; a value outside the int range
            // would make int.Parse throw.
            var dic = new Dictionary<string, int>();
            var type = typeof(T);
            //除去元素名，即为枚举类型的具体数值
            var list = GetNamesArr<T>().ToList();
            //先将枚举值解析为指定枚举对象类型的元素（Parse）;再将元素格式化为十进制数值返回（Format）
            list.ForEach(x => dic.Add(x, int.Parse(Enum.Format(type, Enum.Parse(type, x), "d"))));
            return dic;
        }

        public static Dictionary<string, int> GetDic<TEnum>()
        {
            var dic = new Dictionary<string, int>();
            // The unboxing cast needs an enum whose underlying type is int; any other underlying
            // type throws InvalidCastException.
            foreach (object value in Enum.GetValues(typeof(TEnum)))
                dic.Add(value.ToString(), (int)value);
            return dic;
        }
        /// <summary>
        /// 获取码值
        /// </summary>
        /// <param name="usbcmdkey"></param>
        /// <returns></returns>
        public static string getUsbCmdValue(string usbcmdkey)
        {
            var usbCmdDic = getEnumDic<USB_CMD>();
            // An unknown key leaves value at 0, so the method returns 00 instead of failing.
            usbCmdDic.TryGetValue(usbcmdkey, out var value);
            return value.ToString("X2");
        }
        /// <summary>
        /// 获取key
        /// </summary>
        /// <param name="usbcmdvalue"></param>
        /// <returns></returns>
        public static string getUsbCmdKey(string usbcmdvalue)
        {
            var usbCmdDic = getEnumDic<USB_CMD>();
            // usbcmdvalue is read as hex, so 1A becomes 26; non-hex text throws FormatException.
            var decUsbcmdvalue = Convert.ToInt32(usbcmdvalue, 16);
            // When no member has that value, FirstOrDefault yields a default pair and the result
            // is null.
            return usbCmdDic.Where(usbCmd => usbCmd.Value.Equals(decUsbcmdvalue)).FirstOrDefault().Key;
        }
        /// <summary>
        /// 获取码值
        /// </summary>
        /// <param name="cankey"></param>
        /// <returns></returns>
        public static string getCanValue(string cankey)
        {
            var canDic = getEnumDic<CAN>();
            // An unknown name leaves value at 0 and gives 00.
            canDic.TryGetValue(cankey, out var value);
            return value.ToString("X2");
        }
        /// <summary>
        /// 获取Key
        /// </summary>
        /// <param name="canvalue"></param>
        /// <returns></returns>
        public static string getCanKey(string canvalue)
        {
            var canDic = getEnumDic<CAN>();
            // Read as hex; the result is null when no CAN member has that value.
            var decCanvalue = Convert.ToInt32(canvalue, 16);
            return canDic.Where(canl => canl.Value.Equals(decCanvalue)).FirstOrDefault().Key;
        }
        /// <summary>
        /// 获取码值
        /// </summary>
        /// <param name="devicekey"></param>
        /// <returns></returns>
        public static string getDeviceValue(string devicekey)
        {
            var deviceDic = getEnumDic<DEVICE>();
            // An unknown name leaves value at 0 and gives 00.
            deviceDic.TryGetValue(devicekey, out var value);
            return value.ToString("X2");
        }
        /// <summary>
        /// 获取key
        /// </summary>
        /// <param name="devicevalue"></param>
        /// <returns></returns>
        public static string getDeviceKey(string devicevalue)
        {
            var deviceDic = getEnumDic<DEVICE>();
            // Read as hex; the result is null when no DEVICE member has that value.
            var decDeviceValue = Convert.ToInt32(devicevalue, 16);
            return deviceDic.Where(devl => devl.Value.Equals(decDeviceValue)).FirstOrDefault().Key;
        }
    }
}
