// Stand-in of the vendor control HTC.BubbleHint: a bubble named "BubbleHint" that shows a text and can be
// pressed. Nothing is drawn, so its position is not kept.
using System;
using System.Windows;
using System.Windows.Controls;

namespace HTC.BubbleHint
{
    public class HTCBubbleHint : Button
    {
        public enum ePostion
        {
            E_TOP,
            E_BOTTOM
        }

        public HTCBubbleHint(EventHandler pressed)
        {
            Name = "BubbleHint";
            if (null != pressed)
            {
                Click += (sender, e) => pressed(this, e);
            }
        }

        public void SetContent(string text)
        {
            Content = text;
        }

        public void SetPosition(double x, ePostion arrow, double y)
        {
        }

        public void SetIndexPosition(double x)
        {
        }

        public void Show(bool show)
        {
            Visibility = show ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
