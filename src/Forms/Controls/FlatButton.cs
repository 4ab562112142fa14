/*
 * Button subtype that adds nothing to Button; only its type differs.
 */
namespace ZalreTia.Forms.Controls
{
    public class FlatButton : Button
    {
        public FlatButton()
        {

        }
    }
}
