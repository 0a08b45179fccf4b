using System.Collections.Generic;
using System.Linq;
using Obvodor.Models;

namespace Obvodor.ViewModels
{
    /// <summary>
    /// The signed-in user's progress through the challenge cards listed in globals.
    /// </summary>
    public class ChallengeCardsViewModel : BaseViewModel
    {
        List<Challenge> Cards => App.State.Globals.ChallengeCards;

        int CompletedCount => Cards.Count(c => App.State.AuthUser.CompletedChallenges.ContainsKey(c.CardId));

        public bool IsCompleted => Cards.Any() && CompletedCount == Cards.Count;

        /// <summary>
        /// Completed cards out of all, e.g. "3/7".
        /// </summary>
        public string ProgressText => $"{CompletedCount}/{Cards.Count}";

        /// <summary>
        /// Most cards completed one after another (consecutive card numbers of one deck).
        /// </summary>
        public int LongestStreak
        {
            get
            {
                int longest = 0, streak = 0;
                Challenge previous = null;
                foreach (var card in Cards.OrderBy(c => c.DeckId).ThenBy(c => c.CardNum))
                {
                    var follows = previous != null && previous.DeckId == card.DeckId && previous.CardNum + 1 == card.CardNum;
                    streak = !App.State.AuthUser.CompletedChallenges.ContainsKey(card.CardId) ? 0 : follows ? streak + 1 : 1;
                    longest = System.Math.Max(longest, streak);
                    previous = card;
                }
                return longest;
            }
        }
    }
}
