/*
 * Lists the confession's selected options in SinsListView and closes the top modal page when the
 * return button is clicked.
 */
using System;
using System.Collections.ObjectModel;
using Obvodor.Views.Components;
using Xamarin.Forms;

namespace Obvodor.Views.Confession
{
    public partial class ModifyItemsPage : ObvodorPage
    {
        private Models.Confession ConfessionData { get; set; }

        private ObservableCollection<Models.Confession.Option> SelectedOptions { get; set; }

        public ModifyItemsPage(Models.Confession confession) : base(false)
        {
            ConfessionData = confession;
            Init();
        }

        void Init()
        {
            InitializeComponent();

            // The copy is taken once in Init, so later changes to ConfessionData.SelectedOptions
            // do not reach the list.
            SelectedOptions = new ObservableCollection<Models.Confession.Option>(ConfessionData.SelectedOptions);
            SinsListView.ItemsSource = SelectedOptions;
        }

        void ReturnButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // Pops the top modal page, so this page needs to have been shown with PushModalAsync.
            Navigation.PopModalAsync();
        }
    }
}
