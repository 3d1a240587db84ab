/*
 * A WPF Label that carries a public integer, paramType.
 */
using System.Windows.Controls;

namespace TruCheckUSB
{
    internal class ParamLabel : System.Windows.Controls.Label
    {
        public int paramType;
        public ParamLabel() : base() { }
    }
 }
