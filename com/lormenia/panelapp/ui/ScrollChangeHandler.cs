/*
 * Event signature used for scroll change notifications, passing the sender and plain EventArgs.
 */
using System;

namespace com.lormenia.panelapp.ui
{
    public delegate void ScrollChangeHandler(object sender, EventArgs e);
}
