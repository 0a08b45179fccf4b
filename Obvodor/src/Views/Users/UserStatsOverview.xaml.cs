/*
 * Shows two stats, the user's count against the total for users and for plogs, fetched once when
 * the view is constructed.
 */
using System;
using Obvodor.Models;
using Obvodor.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Obvodor.Views.Users
{
    public partial class UserStatsOverview : ContentView
    {
        public UserStatsOverview()
        {
            InitializeComponent();
            Init();
        }


        async void Init() 
        {
            var stat = await UserStat.GetAsync();

            // For example, UserCount 3 and TotalUserCount 120 give "3 / 120".
            UserImpactStat.Value = stat.UserCount.ToString() + " / " + stat.TotalUserCount.ToString();
            PlogImpactStat.Value = stat.PlogCount.ToString() + " / " + stat.TotalPlogCount.ToString();
        }
    }
}
