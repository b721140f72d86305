/*
 * Lets screens add, remove and pop fragments on a host's back stack. Overloads cover animation,
 * root placement, a target container id, and the settings screen.
 */
namespace com.lormenia.panelapp.fragments
{
    public interface IFragmentHandler
    {
        void AddFragment(BaseFragment fragment, bool animate, bool root);

        void AddFragment(BaseFragment fragment, bool animate);

        void AddFragment(BaseFragment fragment, bool animate, int id);

        void AddFragment(SettingsFragment fragment);

        void RemoveFragment(BaseFragment fragment);

        void PopBackStack();

        void PopBackStackTillTag(string tag);
    }
}
