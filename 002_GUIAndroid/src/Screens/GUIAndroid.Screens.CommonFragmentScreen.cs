using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Text;
using Android.Views;
using Android.Widget;
using Core.BL;
using GUIAndroid.Adapters;
using Math = System.Math;
using MRulePermissions = Android.Support.V4.App.ActivityCompat.IOnRequestPermissionsResultCallback;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentTransaction = Android.Support.V4.App.FragmentTransaction;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using PopupMenu = Android.Support.V7.Widget.PopupMenu;

namespace GUIAndroid.Screens
{
    [Activity(Label = "", ConfigurationChanges = Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.ScreenSize)]
    public class CommonFragmentScreen : SlidingMenuActivity
    {
		#region Fields

        /// <summary>
        /// Start as no-op delegates so the drawer handlers can invoke them without a null check.
        /// </summary>
        public Action DrawerOpened = () => { };
        public Action DrawerClosed = () => { };

        /// <summary>
        /// The tag of the scores list that the scores screens show at their root.
        /// </summary>
        protected const string SCOREFRAGMENT_TAG = "SCOREFRAGMENT_TAG";

		#endregion
        
		#region Non-Public Methods

        /// <summary>
        /// Returns the commit identifier; a root screen empties the back stack, any other screen
        /// can be popped with Back. Calls whose arguments fit this form and one of the named
        /// forms below come here.
        /// </summary>
        [System.Runtime.CompilerServices.OverloadResolutionPriority(1)]
        protected int SwitchScreens(Fragment fragment, bool animated = true, bool isRoot = false, string tag = null)
        {
            // setting up transactions
            FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
            if (animated)
            {
                int enter, exit, popEnter, popExit;
                GetAnimationResources(fragment, out enter, out exit, out popEnter, out popExit);

                transaction.SetCustomAnimations(enter, exit, popEnter, popExit);
            }

            if (tag != null)
            {
                // A tag lets the fragment be found again later with FindFragmentByTag.
                transaction.Replace(Resource.Id.frame_container, fragment, tag);
            }
            else
            {
                transaction.Replace(Resource.Id.frame_container, fragment);
            }

            if (isRoot)
            {
                // Popping runs immediately, before this transaction commits, so the new root ends
                // up with nothing beneath it.
                ClearFragmentsBackStack();
            }
            else
            {
                transaction.AddToBackStack(null);
            }

            return transaction.Commit();
        }

        /// <summary>
        /// Shows the fragment in the frame, replacing the one there or added on top of it, under
        /// the tag it can be found by later; with addToBackStack, Back undoes it.
        /// </summary>
        protected int SwitchScreens(Fragment fragment, bool replace, string tagToFind = null, bool addToBackStack = true)
        {
            FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();

            int enter, exit, popEnter, popExit;
            GetAnimationResources(fragment, out enter, out exit, out popEnter, out popExit);
            transaction.SetCustomAnimations(enter, exit, popEnter, popExit);

            if (replace)
            {
                transaction.Replace(Resource.Id.frame_container, fragment, tagToFind);
            }
            else
            {
                transaction.Add(Resource.Id.frame_container, fragment, tagToFind);
            }

            if (addToBackStack)
            {
                transaction.AddToBackStack(null);
            }

            return transaction.Commit();
        }

        /// <summary>
        /// Shows the fragment in the frame under the given tag. With removePrevious the back stack
        /// is emptied first, so the fragment becomes the root; with addCurrentScreenToBackStack
        /// Back returns to the screen it replaces.
        /// </summary>
        protected int SwitchScreens(Fragment fragment, bool addCurrentScreenToBackStack, bool removePrevious, string tag = null, bool animated = true)
        {
            FragmentTransaction transaction = this.SupportFragmentManager.BeginTransaction();
            if (animated)
            {
                int enter, exit, popEnter, popExit;
                GetAnimationResources(fragment, out enter, out exit, out popEnter, out popExit);

                transaction.SetCustomAnimations(enter, exit, popEnter, popExit);
            }

            transaction.Replace(Resource.Id.frame_container, fragment, tag);

            if (removePrevious)
            {
                ClearFragmentsBackStack();
            }

            if (addCurrentScreenToBackStack)
            {
                transaction.AddToBackStack(null);
            }

            return transaction.Commit();
        }

        private void ClearFragmentsBackStack()
        {
            int index = SupportFragmentManager.BackStackEntryCount;
            // Re-reading the count after each pop keeps the loop correct if a pop changes the
            // stack in other ways, and it stops at zero.
            while (index > 0)
            {
                //pop all
                SupportFragmentManager.PopBackStackImmediate();
                index = SupportFragmentManager.BackStackEntryCount;
            }
        }

        /// <summary>
        /// Every fragment gets the same side slide set; the fragment argument does not affect the
        /// choice.
        /// </summary>
        private void GetAnimationResources(Fragment fragment, out int enter, out int exit, out int popEnter, out int popExit)
        {
            enter = Resource.Animation.side_slide_in;
            exit = Resource.Animation.side_slide_out;
            popEnter = Resource.Animation.side_slide_in_back;
            popExit = Resource.Animation.side_slide_out_back;
        }

        protected override void OnDrawerOpened(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerOpened(sender, e);

            // Runs after the base handler, so subscribers see the drawer state already updated.
            DrawerOpened();
            
        }
        protected override void OnDrawerClosed(object sender, ActionBarDrawerEventArgs e)
        {
            base.OnDrawerClosed(sender, e);

            DrawerClosed();
        }

        #endregion
    }
}
