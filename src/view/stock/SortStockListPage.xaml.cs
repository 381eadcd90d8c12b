/*
 * Groups the Image, the stockName and stockNode text blocks, and the isDelFlag boolean that make
 * up one EditMyStockClass entry. It has no behaviour of its own.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls;
using LORVILIA.Code.controls;
using LORVILIA.Code.view.Ctrl;
using LORVILIA.Code.service.stock;
using LORVILIA.Code.entity;
using LORVILIA.Code.config;
using LORVILIA.Code.util;
using LORVILIA.Code.controls.menu;
using LORVILIA.Code.service.info;
using LORVILIA.Code.view.info;

namespace LORVILIA.Code.view.stock
{
    public class EditMyStockClass
    {
        public Image image;
        public TextBlock stockName;
        public TextBlock stockNode;
        public bool isDelFlag;
    }
}
