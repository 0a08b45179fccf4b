/*
 * Lists a group's tabs for editing. Tapping a tab, or Add, opens ModifyTabModal inside a modal
 * navigation page. The modal's Saved and Deleted events change ThisGroup.Tabs, which is also the
 * binding context, and then the whole group is upserted.
 */
using Obvodor.Extensions;
using Obvodor.Framework;
using Obvodor.Models.Groups;
using Obvodor.Views.Components;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Groups
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class TabEditorPage : ObvodorPage
  {
    Group ThisGroup { get; set; }

    public TabEditorPage(Group group)
      : base(false)
    {
      ThisGroup = group;
      InitializeComponent();

      Title = i18n.TabsList;
      BindingContext = ThisGroup.Tabs;

      TabsListView.ItemTapped += TabsListView_ItemTapped;
    }

    private void TabsListView_ItemTapped(object sender, ItemTappedEventArgs e)
    {
      var tab = (GroupTab)e.Item;
      var modal = new ModifyTabModal(tab, ThisGroup);
      modal.Saved += Tab_Saved;
      modal.Deleted += Tab_Deleted;
      Navigation.PushModalAsync(new NavigationPage(modal));

      // Clears the selection left by the tap, so the row does not stay highlighted behind the
      // modal.
      TabsListView.SelectedItem = null;
    }

    private async void Tab_Saved(object sender, ModifyTabModal.SavedArgs e)
    {
      if (!e.NewTabArg.Exists)
      {
        ThisGroup.Tabs.Add(e.NewTabArg);
      }
      else
      {
        // An existing tab is replaced at its old index and then moved to the chosen position. For
        // tabs [A, B, C], saving B as B' at position 0 gives [A, B', C] and then [B', A, C].
        // OldTabArg must still be in Tabs, because IndexOf gives -1 when it is absent.
        var tabIndex = ThisGroup.Tabs.IndexOf(e.OldTabArg);
        ThisGroup.Tabs[tabIndex] = e.NewTabArg;
        ThisGroup.Tabs.Move(tabIndex, e.PositionIndex);
      }

      // The in-memory list is already changed before the save starts, so the list view shows the
      // edit while IsLoading is on.
      IsLoading = true;
      await ThisGroup.UpsertAsync(false);
      IsLoading = false;
    }

    private async void Tab_Deleted(object sender, ModifyTabModal.SavedArgs e)
    {
      ThisGroup.Tabs.Remove(e.OldTabArg);

      IsLoading = true;
      await ThisGroup.UpsertAsync(false);
      IsLoading = false;
    }

    void Add_Clicked(Object sender, EventArgs e)
    {
      // Only Saved is subscribed here, so a Deleted raised from this modal reaches no handler.
      var modal = new ModifyTabModal();
      modal.Saved += Tab_Saved;
      Navigation.PushModalAsync(new NavigationPage(modal));
    }
  }
}
