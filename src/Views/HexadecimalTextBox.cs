/*
 * A TextBox that rejects typed characters that are not hexadecimal digits, checking each text
 * input event before the box applies it.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace SelviRa.AFDXControllerComponents.Views
{
    public class HexadecimalTextBox : TextBox
    {
        public HexadecimalTextBox()
        {
            PreviewTextInput += PreviewTextInputHandle;
        }

        private void PreviewTextInputHandle(object sender, TextCompositionEventArgs e)
        {
            try
            {
                // HexNumber accepts 0-9 and A-F in either case, so "b" parses to 11 and passes,
                // while "g" fails and is rejected.
                // 先进行接口文本框输入判断是否为十六进制
                if (!int.TryParse(e.Text, System.Globalization.NumberStyles.HexNumber, null, out _))
                {
                    // 输入的字符串非十六进制
                    EHandled(sender, e);
                    return;
                }
            }
            catch (Exception)

            {

            }
        }

        static void EHandled(object sender, TextCompositionEventArgs e)
        {
            //撤销这次增加的值
            int index = (sender as TextBox).SelectionStart;
            (sender as TextBox).Text = (sender as TextBox).Text.Replace(e.Text, "");
            (sender as TextBox).SelectionStart = index;
            // Marking the event handled stops the TextBox from inserting the typed text.
            e.Handled = true;
        }
    }
}
