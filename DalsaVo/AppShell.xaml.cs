/*
 * Shell subclass that registers three page routes and, when navigation moves between absolute
 * routes with different first segments, removes every page pushed above the root of the navigation
 * stack.
 */
using System;
using System.Linq;
using DalsaVo.Views;
using DalsaVo.Utilities;

using Xamarin.Forms;

namespace DalsaVo
{
    public partial class AppShell : Shell
    {
        public AppShell()
        {
            InitializeComponent();

            Routing.RegisterRoute("ItemDetailPage", typeof(ItemDetailPage));
            Routing.RegisterRoute("NewItemPage", typeof(NewItemPage));
            Routing.RegisterRoute("ItemsPage", typeof(ItemsPage));
        }

        protected override void OnNavigating(ShellNavigatingEventArgs args)
        {
            base.OnNavigating(args);

            // Only absolute routes starting with "//" are compared; relative pushes or null
            // locations skip the cleanup.
            if (args.Current?.Location.OriginalString != null &&
                args.Target?.Location.OriginalString != null &&
                args.Current.Location.OriginalString.StartsWith("//") &&
                args.Target.Location.OriginalString.StartsWith("//"))
            {
                // For example, "//Browse/ItemDetailPage" trims to "Browse/ItemDetailPage" and
                // yields "Browse".
                var currentTabName = args.Current.Location.OriginalString.TrimStart('/').Split('/').First();
                var targetTabName = args.Target.Location.OriginalString.TrimStart('/').Split('/').First();

                if (!string.Equals(currentTabName, targetTabName, StringComparison.OrdinalIgnoreCase) &&
                    this.Navigation.NavigationStack.Count > 1)
                {
                    // Stopping above index 0 keeps the root page, and removing from the top down
                    // keeps the remaining indices valid.
                    for (int i = this.Navigation.NavigationStack.Count - 1; i > 0; i--)
                    {
                        this.Navigation.RemovePage(this.Navigation.NavigationStack[i]);
                    }
                }
            }

        }

    }
}
