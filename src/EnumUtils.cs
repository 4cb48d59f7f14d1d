/*
 * Returns each value of enum T as its string name, in Enum.GetValues order.
 */
using System;
using System.Collections.Generic;

public class EnumUtils<T>
{
    public static List<string> getData()
    {
        List<string> _datas = new List<string>();

        foreach (T _data in Enum.GetValues(typeof(T)))
        {
            _datas.Add(_data.ToString());
        }
        return _datas;
    }
}
