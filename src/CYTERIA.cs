using System.Windows.Forms;

namespace CyvoBex
{
}
