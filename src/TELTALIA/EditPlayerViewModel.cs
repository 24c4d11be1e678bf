using System;
using System.Linq;
using System.Windows.Input;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA
{
    /// <summary>
    /// Edits one player of the roster. A new player (empty Id) is added on saving, to the team it
    /// was created in when there is one; a stored player is updated or deleted. Saving and deleting
    /// close the window.
    /// </summary>
    public class EditPlayerViewModel : BaseViewModel
    {
        private readonly IPlayerRepository _playerRepository;
        private readonly ITeamRepository _teamRepository;
        private Player _player;
        private Team _team;
        private Action<string, object[]> _navigationRequest;

        public Player Player
        {
            get { return _player; }
            private set
            {
                _player = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand SaveCommand { get; private set; }
        public ICommand DeletePlayerCommand { get; private set; }

        public EditPlayerViewModel(IPlayerRepository playerRepository, ITeamRepository teamRepository)
        {
            _playerRepository = playerRepository;
            _teamRepository = teamRepository;
            SaveCommand = new BaseCommand(execute_Save);
            DeletePlayerCommand = new RelayCommand(execute_DeletePlayer, o => Player != null && Player.Id != Guid.Empty, this);
        }

        /// <summary>
        /// Expects parameters[0] to be the player; parameters[1], when present, is the team a new
        /// player joins (null when all players are shown).
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            _team = parameters.Length > 1 ? parameters[1] as Team : null;
            Player = parameters[0] as Player;
        }

        private void execute_Save(object o)
        {
            if (Player.Id == Guid.Empty)
            {
                _playerRepository.Add(Player);

                if (_team != null)
                {
                    var players = _teamRepository.GetAllPlayersInTeam(_team).ToList();
                    players.Add(Player);
                    _teamRepository.UpdatePlayersInTeam(_team, players);
                }
            }
            else
            {
                _playerRepository.Update(Player);
            }

            _navigationRequest("AnyView", null);
        }

        private void execute_DeletePlayer(object o)
        {
            _playerRepository.Remove(Player);
            _navigationRequest("AnyView", null);
        }
    }
}
