/*
 * Declares a Form subclass that adds no controls, fields or behaviour.
 */
using System.Windows.Forms;

namespace ArmorGuard
{
    public class LoaderForm : Form
    {
    }
}
