/*
 * Plain data holder for a bottom menu button. It pairs the image path shown when pressed with the
 * caption text, and the constructor just copies both arguments into auto-properties.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace LORVILIA.Code.controls.menu
{
    /// <summary>
    /// 描述说明：菜单底部按钮
    /// </summary>
    public class MenuBarIconButton
    {
        public MenuBarIconButton(string picPath, string title)
        {
            iconButtonPicPath = picPath;
            iconButtonTitle = title;
        }

        /// <summary>
        /// 菜单按钮的文字显示
        /// </summary>
        public String iconButtonTitle { get; set; }

        /// <summary>
        /// 菜单按钮按下后的图片路径
        /// </summary>
        public String iconButtonPicPath { get; set; }
    }
}
