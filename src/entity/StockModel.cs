/*
 * Groups a sort type, a data type and a Type value for a stock. Neither enum declares named
 * members, so each holds only values cast from numbers, with zero as the default.
 */
using Microsoft.Phone.Controls;
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using LORVILIA.Code.util;

namespace LORVILIA.Code.entity
{
    public class StockModel
    {
        public SortType sortType { get; set; }

        public DataType1 dataType1 { get; set; }

        public Type type { get; set; }
    }

    public enum SortType { }

    public enum DataType1 { }
}
