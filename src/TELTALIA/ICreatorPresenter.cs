using System;
using UnityEngine;

namespace TELTALIA
{
    /// <summary>
    /// Opens the 3D tactic board to edit or to play a drill or video drill. The edit calls hand
    /// the result to onExitCreator: the model, a JPG thumbnail and the audio comment, or three
    /// nulls when nothing could be edited.
    /// </summary>
    public interface ICreatorPresenter
    {
        void Edit(Spielfeld_DataModel model, AudioClip audioComment, Action<Spielfeld_DataModel, byte[], AudioClip> onExitCreator);
        void EditVideo(Spielfeld_DataModel model, string videoPath, AudioClip audioComment, Action<Spielfeld_DataModel, byte[], AudioClip> onExitCreator);
        void Show(TELTALIA.Models.Scene scene, Spielfeld_DataModel model, string audioCommentPath);
        void ShowVideo(Spielfeld_DataModel model, string videoPath, string audioCommentPath);
        bool SupportsModel(Spielfeld_DataModel model);
    }
}
