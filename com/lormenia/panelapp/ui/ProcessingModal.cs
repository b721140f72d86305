/*
 * Progress dialog that the user cannot dismiss with Back; it stays until code closes it.
 */
using Android.App;
using Android.Content;

namespace com.lormenia.panelapp.ui
{
    public class ProcessingModal : ProgressDialog
    {
        public ProcessingModal(Context context) : base(context)
        {
            SetCancelable(false);
        }
    }
}
