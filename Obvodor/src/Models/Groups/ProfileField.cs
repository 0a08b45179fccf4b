/*
 * Defines an editable group-profile question for data binding: a name, a type from the Types
 * constants, a required flag and an observable list of multiple-choice options. Setters go through
 * SetProperty for change notification. The type flags, Title and ReadableType are derived from
 * Type, IsRequired and Name. Each new field gets a generated Firestore id, and DeleteCommand
 * removes the option passed as its parameter. Clone yields a copy whose option list and delete
 * command are separate from the original's.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Obvodor.Framework;
using Obvodor.Framework.Google;
using Obvodor.ViewModels;
using Mivitor.Xampfire.Firestore.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

/// @cond
namespace Obvodor.Models.Groups
{
    public class ProfileField : BaseViewModel
    {
        [JsonProperty("id")]
        public string Id { get; private set; }

        [JsonProperty("name")]
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }
        string name;

        [JsonIgnore]
        public bool IsMultChoice => Type == Types.MultipleChoice;

        [JsonIgnore]
        public bool IsShortAnswer => Type == Types.ShortAnswer;

        [JsonIgnore]
        public bool IsLongAnswer => Type == Types.LongAnswer;

        [JsonProperty("type")]
        public string Type
        {
            get => type;
            set => SetProperty(ref type, value);
        }
        string type;

        [JsonProperty("isRequired")]
        [JsonConverter(typeof(BoolConverter))]
        public bool IsRequired
        {
            get => isRequired;
            set => SetProperty(ref isRequired, value);
        }
        bool isRequired;

        [JsonIgnore]
        public string Title => IsRequired ? $"{Name} *" : Name;

        [JsonProperty("multChoiceOptions")]
        public ObservableCollection<MultChoiceOption> MultChoiceOptions
        {
            get => BindableModel.GetOrInit(ref multChoiceOptions);
            set => multChoiceOptions = value;
        }
        ObservableCollection<MultChoiceOption> multChoiceOptions;

        public Command DeleteCommand { get; set; }

        public static class Types
        {
            public const string ShortAnswer = "ShortAnswer";
            public const string LongAnswer = "LongAnswer";
            public const string MultipleChoice = "MultipleChoice";
        }

        public ProfileField()
        {
            Id = Framework.Google.Firebase.Firestore.GenerateUid();
            // Collection Remove matches through MultChoiceOption.Equals, so it removes the first
            // option with the same text, not necessarily the same instance.
            DeleteCommand = new Command<MultChoiceOption>((opt) => {
                MultChoiceOptions.Remove(opt);
            });
        }

        public ProfileField Clone()
        {
            // The shallow copy shares Id; DeleteCommand is replaced below so it removes from the
            // clone's options.
            var clone = (ProfileField)MemberwiseClone();
            // Each option is rebuilt with the same text, so editing the clone's options leaves the
            // original's list and items untouched.
            var opts = this.MultChoiceOptions.Select((s) => new MultChoiceOption { Option = s.Option }).ToList();
            clone.MultChoiceOptions = new ObservableCollection<MultChoiceOption>(opts);
            clone.DeleteCommand = new Command<MultChoiceOption>((opt) => {
                clone.MultChoiceOptions.Remove(opt);
            });
            return clone;
        }

        [JsonIgnore]
        public bool Exists { get; set; }

        [JsonIgnore]
        public string ReadableType => i18n.Translate(Type);
    }

    public class MultChoiceOption : BaseViewModel
    {
        [JsonProperty("option")]
        public string Option
        {
            get => option;
            set => SetProperty(ref option, value);
        }
        string option;

        public override string ToString()
        {
            return Option;
        }

        /// <summary>
        /// Equality is by option text alone, which is what the delete command's Remove relies on.
        /// </summary>
        public override bool Equals(object obj)
        {
            var opt = (MultChoiceOption)obj;
            return Option == opt.Option;
        }

        public override int GetHashCode()
        {
            // Hashes the same text that Equals compares, keeping equal options in the same hash
            // bucket.
            return Option.GetHashCode();
        }
    }
}
