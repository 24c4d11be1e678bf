/*
 * Drives a tag editing screen as a small state machine in which CurrentState decides which
 * commands may run, and every state change also refreshes the localized title. UpdateTgaList reads
 * all tags from TagRepository into two lists: visible root tags with their synonyms nested under
 * them, and hidden tags wrapped for check boxes. Merging, unmerging, renaming and activating all
 * set SynonymOf or Visible on Tag2 objects, save the changed ones through the repository, rebuild
 * both lists and return to Initial. NavigateTo has to run first, because it stores the callback
 * the close commands use and loads the lists the other commands read. TagViewModel wraps one Tag2
 * and flips IsGroup as its synonym list fills or empties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using GALLANIX;
using GALLANIX.MVVM;
using GALLANIX.Localization;
using System.ComponentModel;
using UnityEngine;

namespace TELTALIA
{
	public class EditTagsViewModel : BaseViewModel
	{
		private readonly TagRepository _tagRepository;
		private readonly ITextInputDialogPresenter _textInputDialogPresenter;
		private readonly IWarningDialogPresenter _warningDialogPresenter;
		/// <summary>
		/// Shows the yes/no confirmation that guards tag removal.
		/// </summary>
		private readonly IOptionDialogPresenter _dialogPresenter;

		/// <summary>
		/// Initial is the only state in which CloseCommand2 can run, and every other state enables
		/// CancelCommand.
		/// </summary>
		public enum State
		{
			Initial,
			SelectingMainTag,
			SelectingSynonyms,
			ShowingTagSynonyms,
			ReanimgTags,
			ActivatingTags
		}

		private ObservableCollection<TagViewModel> tags;
		/// <summary>
		/// Tags with Visible false, ordered so that those with CanBeRemoved false come first,
		/// because false sorts before true.
		/// </summary>
		private ObservableCollection<SelectableItem<Tag2>> hiddenTags;
		/// <summary>
		/// Every visible root tag except SelectedTag, offered as possible synonyms during a merge.
		/// </summary>
		private IEnumerable<SelectableItem<TagViewModel>> mergeCandidates;
		private TagViewModel selectedTag;
		private State currentState;
		private string currentStateTitle;
		private string newTagName;
		/// <summary>
		/// Set by NavigateTo and invoked by execute_Close with the target name "AnyView".
		/// </summary>
		private Action<string, object[]> navigationRequest;

		public ObservableCollection<TagViewModel> Tags
		{
			get => tags;
			set
			{
				tags = value;
				NotifyPropertyChanged(nameof(Tags));
			}
		}

		public ObservableCollection<SelectableItem<Tag2>> HiddenTags
		{
			get => hiddenTags;
			set
			{
				hiddenTags = value;
				NotifyPropertyChanged(nameof(HiddenTags));
			}
		}

		public TagViewModel SelectedTag
		{
			get => selectedTag;
			set
			{
				selectedTag = value;
				NotifyPropertyChanged(nameof(SelectedTag));
			}
		}

		public IEnumerable<SelectableItem<TagViewModel>> MergeCandidates
		{
			get => mergeCandidates;
			set
			{
				mergeCandidates = value;
				NotifyPropertyChanged(nameof(MergeCandidates));
			}
		}

		public string CurrentStateTitle
		{
			get => currentStateTitle;
			set
			{
				currentStateTitle = value;
				NotifyPropertyChanged(nameof(CurrentStateTitle));
			}
		}

		public State CurrentState 
		{
			get => currentState;
			set
			{
				currentState = value;

				// The title is recomputed before CurrentState's change is raised, so bindings to
				// both see a matching pair.
				CurrentStateTitle = GetStateTitle(currentState);

				NotifyPropertyChanged(nameof(CurrentState));
			}
		}

		public string NewTagName
		{
			get => newTagName;
			set
			{
				newTagName = value;
				NotifyPropertyChanged(nameof(NewTagName));
			}
		}

		/// <summary>
		/// GetStateTitle and UpdateTgaList read this, so it has to be set before CurrentState
		/// changes or the lists load, which the constructor does.
		/// </summary>
		public Localizator Localizator { get; set; }

		public ICommand AddTagCommand { get; private set; }
		public ICommand RemoveTagCommand { get; private set; }
		public ICommand PrepareMergeCandidatesCommand { get; private set; }
		public ICommand MergeTagsCommand { get; private set; }
		public ICommand UnmergeTagsCommand { get; private set; }
		public ICommand ActivateHiddenTagsCommand { get; private set; }
		public ICommand ShowTagSynonymsCommand { get; private set; }
		public ICommand StartMergingTagCommand { get; private set; }
		public ICommand SelectTagsToActivateCommand { get; private set; }
		public ICommand CancelCommand { get; private set; }
		public ICommand CloseCommand1 { get; private set; }
		public ICommand CloseCommand2 { get; private set; }
		public ICommand EditTagNameCommand { get; private set; }
		public ICommand ConfirmTagNameCommand { get; private set; }

		public EditTagsViewModel(TagRepository tagRepository, Localizator localizator, ITextInputDialogPresenter textInputDialogPresenter, IWarningDialogPresenter warningDialogPresenter, IOptionDialogPresenter dialogPresenter)
		{
			_tagRepository = tagRepository;
			_textInputDialogPresenter = textInputDialogPresenter;
			_warningDialogPresenter = warningDialogPresenter;
			_dialogPresenter = dialogPresenter;

			Localizator = localizator;

			// Commands built with RelayCommand get a can-execute check tied to CurrentState or
			// HiddenTags, while those built with BaseCommand are given no check here.
			AddTagCommand = new BaseCommand(execute_AddTag);
			RemoveTagCommand = new BaseCommand(execute_RemoveTag);
			PrepareMergeCandidatesCommand = new RelayCommand(execute_PrepareMergeCandidates, canExecute_PrepareMergeCandidates, this);
			MergeTagsCommand = new RelayCommand(execute_MergeTags, canExecute_MergeTags, this);
			UnmergeTagsCommand = new RelayCommand(execute_UnmergeTags, canExecute_UnmergeTags, this);
			ActivateHiddenTagsCommand = new RelayCommand(execute_ActivateHiddenTags, canExecute_ActivateHiddenTags, this);
			ShowTagSynonymsCommand = new BaseCommand(execute_ShowTagSynonyms);
			StartMergingTagCommand = new BaseCommand(execute_StartMergingTag);
			SelectTagsToActivateCommand = new RelayCommand(execute_SelectTagsToActivate, canExecute_SelectTagsToActivate, this);
			// Both close commands run the same action, and only the second is limited to the
			// Initial state.
			CloseCommand1 = new BaseCommand(execute_Close);
			CloseCommand2 = new RelayCommand(execute_Close, canExecute_Close, this);
			CancelCommand = new RelayCommand(execute_Cancel, canExecute_Cancel, this);
			EditTagNameCommand = new BaseCommand(execute_EditTagName);
			ConfirmTagNameCommand = new RelayCommand(execute_ConfirmTagName, canExecute_ConfirmTagName, this);
		}

		/// <summary>
		/// Leaving needs no cleanup here, so both leave hooks call their callback at once.
		/// </summary>
		public void NavigateFrom(Action navigationEnded)
		{
			navigationEnded();
		}

		public void RequestNavigateFrom(Action navigateFrom)
		{
			navigateFrom();
		}

		/// <summary>
		/// Each arrival resets to Initial and reloads tags from the repository, and the parameters
		/// are ignored.
		/// </summary>
		public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
		{
			this.navigationRequest = navigationRequest;

			CurrentState = State.Initial;

			UpdateTgaList();
		}

		/// <summary>
		/// The name is upper-cased before the duplicate check, so "news" and "NEWS" collide. A new
		/// tag is visible, removable and renamable, and the lists are rebuilt from the repository
		/// rather than patched.
		/// </summary>
		private void execute_AddTag(object o)
		{
			_textInputDialogPresenter.Show(Localizator.GetTranslationByKey("Create_New_Tag_Title"), tagName =>
			{
				tagName = tagName.ToUpper();

				if (TagWithTheSameNameAlreadyExists(tagName))
				{
					return;
				}

				var tag = new Tag2(tagName)
				{
					CanBeRemoved = true,
					CanBeRenamed = true,
					Visible = true
				};

				_tagRepository.Add(tag);
				UpdateTgaList();
			}, null);
		}

		/// <summary>
		/// The parameter is the row's TagViewModel, and removal happens only in the yes callback of
		/// the confirmation.
		/// </summary>
		private void execute_RemoveTag(object o)
		{
			var tag = o as TagViewModel;

			_dialogPresenter.Show(
				Localizator.GetTranslationByKey("Delete_Tag_Title"),
				string.Format(Localizator.GetTranslationByKey("Delete_Tag_Message"), tag.DisplayName),
				Localizator.GetTranslationByKey("Yes_Text"),
				Localizator.GetTranslationByKey("No_Text"),
				() => 
				{
					_tagRepository.Remove(tag.Tag);
					UpdateTgaList();
				}, null, null);
		}

		private void execute_PrepareMergeCandidates(object o)
		{
			CurrentState = State.SelectingSynonyms;
			// Candidates are compared to SelectedTag by display name with ordinal comparison. Tags
			// holds only root tags, so the synonyms of another group are not listed themselves and
			// instead move with their root when it is merged.
			MergeCandidates = Tags.Where(x => !x.DisplayName.Equals(SelectedTag.DisplayName, StringComparison.Ordinal)).Select(x => new SelectableItem<TagViewModel>(x)).ToList();
		}

		private bool canExecute_PrepareMergeCandidates(object o)
		{
			return SelectedTag != null && CurrentState == State.SelectingMainTag;
		}

		/// <summary>
		/// Each checked candidate and all of its current synonyms get SynonymOf set to the main
		/// tag's Name, so the merged group joins the main tag flat. For example, merging B (which
		/// has synonym C) into A marks both B and C as synonyms of A.
		/// </summary>
		private void execute_MergeTags(object o)
		{
			var tagsToUpdate = new List<Tag2>();

			foreach (var tag in MergeCandidates.Where(x => x.IsChecked).Select(x => x.Item))
			{
				tag.Tag.SynonymOf = SelectedTag.Tag.Name;
				tagsToUpdate.Add(tag.Tag);
				foreach (var synonym in tag.Synonyms)
				{
					synonym.Tag.SynonymOf = SelectedTag.Tag.Name;
					tagsToUpdate.Add(synonym.Tag);
				}
			}

			_tagRepository.Save(null, tagsToUpdate, null);

			UpdateTgaList();

			CurrentState = State.Initial;
		}

		private bool canExecute_MergeTags(object o)
		{
			return CurrentState == State.SelectingSynonyms;
		}

		/// <summary>
		/// Clears SynonymOf on every synonym of SelectedTag so that each one is a root tag again
		/// after the reload, and SelectedTag itself is left unchanged.
		/// </summary>
		private void execute_UnmergeTags(object o)
		{
			var tagsToUpdate = new List<Tag2>();
			foreach (var synonym in SelectedTag.Synonyms)
			{
				synonym.Tag.SynonymOf = null;
				tagsToUpdate.Add(synonym.Tag);
			}

			CurrentState = State.Initial;

			_tagRepository.Save(null, tagsToUpdate, null);
			UpdateTgaList();
		}

		private bool canExecute_UnmergeTags(object o)
		{
			return CurrentState == State.ShowingTagSynonyms;
		}

		/// <summary>
		/// Checked hidden tags become visible, and after the reload they leave HiddenTags and show
		/// in Tags, either as roots or as synonyms depending on SynonymOf.
		/// </summary>
		private void execute_ActivateHiddenTags(object o)
		{
			var tagsToUpdate = new List<Tag2>();
			foreach (var tag in HiddenTags.Where(x => x.IsChecked).Select(x => x.Item))
			{
				tag.Visible = true;
				tagsToUpdate.Add(tag);
			}

			_tagRepository.Save(null, tagsToUpdate, null);

			UpdateTgaList();

			CurrentState = State.Initial;
		}

		private bool canExecute_ActivateHiddenTags(object o)
		{
			return CurrentState == State.ActivatingTags;
		}

		private void execute_ShowTagSynonyms(object o)
		{
			var selectedTag = o as TagViewModel;
			// Only a tag with at least one synonym opens the synonym view, so a click on a plain
			// tag does nothing.
			if (selectedTag.IsGroup)
			{
				SelectedTag = selectedTag;
				CurrentState = State.ShowingTagSynonyms;
			}
		}

		private void execute_StartMergingTag(object o)
		{
			CurrentState = State.SelectingMainTag;
		}

		private void execute_SelectTagsToActivate(object o)
		{
			CurrentState = State.ActivatingTags;
		}

		private bool canExecute_SelectTagsToActivate(object o)
		{
			// Activation is offered whenever at least one hidden tag exists, whatever the state.
			return HiddenTags != null && HiddenTags.Any();
		}

		private void execute_Close(object o)
		{
			navigationRequest("AnyView", null);
		}

		private bool canExecute_Close(object o)
		{
			return CurrentState == State.Initial;
		}

		/// <summary>
		/// Discards the selection and candidates without saving. HiddenTags is not rebuilt here, so
		/// its check marks stay as they were.
		/// </summary>
		private void execute_Cancel(object o)
		{
			CurrentState = State.Initial;
			SelectedTag = null;
			MergeCandidates = null;
		}

		private bool canExecute_Cancel(object o)
		{		
			return CurrentState == State.ReanimgTags || CurrentState == State.SelectingMainTag || CurrentState == State.SelectingSynonyms || CurrentState == State.ShowingTagSynonyms || CurrentState == State.ActivatingTags;
		}

		/// <summary>
		/// Enters rename mode for the tag passed in and seeds NewTagName with its current display
		/// name.
		/// </summary>
		private void execute_EditTagName(object o)
		{
			var selectedTag = o as TagViewModel;

			CurrentState = State.ReanimgTags;
			SelectedTag = selectedTag;
			NewTagName = SelectedTag.DisplayName; 
		}

		/// <summary>
		/// Renaming keeps the old Tag2. It creates a new root tag with the upper-cased name and
		/// makes the old tag and its synonyms synonyms of it, so the old name lives on as an alias.
		/// For example, renaming SPORT (with synonym FOOTBALL) to GAMES creates GAMES, and SPORT
		/// and FOOTBALL both get SynonymOf GAMES. On a name clash a warning shows and the view
		/// stays in rename mode.
		/// </summary>
		private void execute_ConfirmTagName(object o)
		{
			var tagName = NewTagName.ToUpper();

			if (TagWithTheSameNameAlreadyExists(tagName))
			{
				return;
			}

			var newTag = new Tag2(tagName)
			{
				CanBeRenamed = true,
				CanBeRemoved = true,
				Visible = true
			};

			var tagsToUpdate = new List<Tag2>();

			SelectedTag.Tag.SynonymOf = newTag.Name;
			tagsToUpdate.Add(SelectedTag.Tag);
			foreach (var synonim in SelectedTag.Synonyms) 
			{
				synonim.Tag.SynonymOf = newTag.Name;
				tagsToUpdate.Add(synonim.Tag);
			}

			_tagRepository.Save(newTag.Yield(), tagsToUpdate, null);

			UpdateTgaList();

			CurrentState = State.Initial;

			SelectedTag = null;
		}

		private bool canExecute_ConfirmTagName(object o)
		{
			return CurrentState == State.ReanimgTags;
		}

		/// <summary>
		/// Rebuilds both lists from a fresh repository read. Visible tags without SynonymOf become
		/// root view models keyed by Name, and each visible synonym is followed through its chain
		/// to the final root and nested there. For example, with C→B→A and A a root, both B and C
		/// sit under A. A chain that ends at a hidden or unknown tag leaves that synonym out of
		/// Tags.
		/// </summary>
		private void UpdateTgaList()
		{
			var tags = _tagRepository.GetAll();

			HiddenTags = new ObservableCollection<SelectableItem<Tag2>>(tags.Where(x => !x.Visible).OrderBy(x => x.CanBeRemoved).Select(x => new SelectableItem<Tag2>(x)));

			// ToDictionary needs root names to be unique, and the synonym dictionary likewise
			// needs unique synonym names.
			var allTagsViewModels = tags.Where(x => x.Visible && string.IsNullOrEmpty(x.SynonymOf)).Select(x => new TagViewModel(x) 
			{
				DisplayName = this.Localizator.GetTranslation(x.Name),
				CanBeRemoved = x.CanBeRemoved
			}).ToDictionary(x => x.Tag.Name);

			var synonyms = tags.Where(x => x.Visible && !string.IsNullOrEmpty(x.SynonymOf)).ToDictionary(x => x.Name, x => x.SynonymOf);

			foreach (var tag in tags.Where(x => x.Visible && !string.IsNullOrEmpty(x.SynonymOf)))
			{
				var leafNode = getLeafNode(synonyms, tag.Name);

				if (allTagsViewModels.ContainsKey(leafNode))
				{
					// A root that has synonyms can't be removed, whatever its stored CanBeRemoved
					// value.
					allTagsViewModels[leafNode].CanBeRemoved = false;
					allTagsViewModels[leafNode].Synonyms.Add(new TagViewModel(tag) 
					{
						DisplayName = this.Localizator.GetTranslation(tag.Name),
						CanBeRemoved = false
					});
				}
			}

			// Roots are sorted by their translated display name.
			Tags = allTagsViewModels.Select(x => x.Value).OrderBy(x => x.DisplayName).ToObservableCollection();
		}

		/// <summary>
		/// Compares the name with the display names and Names of visible roots, the Names of hidden
		/// tags, and then the display names of synonyms. On the first match it shows the fitting
		/// warning and returns true so the caller stops.
		/// </summary>
		private bool TagWithTheSameNameAlreadyExists(string tagName)
		{
			if (Tags.Any(t => t.DisplayName == tagName || t.Tag?.Name == tagName)
				|| (HiddenTags != null && HiddenTags.Any(h => h.Item?.Name == tagName)))
			{
				_warningDialogPresenter.Show("", string.Format(Localizator.GetTranslationByKey("Tag_With_Same_Name_Already_Exists_Text"), tagName));

				return true;
			}

			if (Tags.Any(t => t.Synonyms.Any(s => s.DisplayName == tagName)))
			{
				var tag = Tags.FirstOrDefault(t => t.Synonyms.Any(s => s.DisplayName == tagName));

				_warningDialogPresenter.Show("", string.Format(Localizator.GetTranslationByKey("Tag_With_Same_Name_Is_A_Synonym_Of_An_Existing_Tag_Text"), tagName, tag.DisplayName));

				return true;
			}

			return false;
		}

		/// <summary>
		/// Follows SynonymOf links until it reaches a name that is not itself a synonym and returns
		/// that name, so a root name comes back unchanged.
		/// </summary>
		private string getLeafNode(Dictionary<string, string> dictionary, string name)
		{
			if (dictionary.TryGetValue(name, out var value))
			{
				return getLeafNode(dictionary, value);
			}

			return name;
		}

		private string GetStateTitle(State state)
		{
			// Both merge steps share one title, and Initial, ShowingTagSynonyms and ReanimgTags
			// fall through to the default.
			switch (state)
			{
				case State.ActivatingTags:
					return Localizator.GetTranslationByKey("Activate_Tags_Text");
				case State.SelectingSynonyms:
				case State.SelectingMainTag:
					return Localizator.GetTranslationByKey("Merge_Tags_Text");
				default:
					return Localizator.GetTranslationByKey("Edit_Tags_Text");
			}
		}
	}

	/// <summary>
	/// DisplayName and CanBeRemoved are set by whoever creates the object and are not read from
	/// Tag.
	/// </summary>
	public class TagViewModel : BaseViewModel
	{
		private string displayName;
		private ObservableCollection<TagViewModel> synonyms;
		private bool canBeRemoved;
		private bool isGroup;

		public string DisplayName
		{
			get => displayName;
			set
			{
				displayName = value;
				NotifyPropertyChanged(nameof(DisplayName));
			}
		}

		public ObservableCollection<TagViewModel> Synonyms
		{
			get => synonyms;
			private set
			{
				synonyms = value;
				NotifyPropertyChanged(nameof(Synonyms));
			}
		}

		public bool CanBeRemoved
		{
			get => canBeRemoved;
			set
			{
				canBeRemoved = value;
				NotifyPropertyChanged(nameof(CanBeRemoved));
			}
		}

		public bool IsGroup
		{
			get => isGroup;
			private set
			{
				isGroup = value;
				NotifyPropertyChanged(nameof(IsGroup));
			}
		}

		public Tag2 Tag { get; }

		/// <summary>
		/// The synonym list is created once and wired to keep IsGroup current, and this constructor
		/// leaves Tag null.
		/// </summary>
		public TagViewModel()
		{
			synonyms = new ObservableCollection<TagViewModel>();
			synonyms.CollectionChanged += Synonyms_CollectionChanged;
		}

		public TagViewModel(Tag2 tag) : this()
		{
			Tag = tag;
		}

		/// <summary>
		/// IsGroup follows whether Synonyms has any items, and comparing with the current value
		/// means a change is raised only on a real transition.
		/// </summary>
		private void Synonyms_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (Synonyms.Any() && !IsGroup)
			{
				IsGroup = true;
			}

			if (!Synonyms.Any() && IsGroup)
			{
				IsGroup = false;
			}
		}
	}
}
