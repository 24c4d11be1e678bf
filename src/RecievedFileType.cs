/// <summary>
/// Kinds of received files: packages, animations, pictures, videos, session packages and team
/// files.
/// </summary>
public enum RecievedFileType { Package, Animation, Picture, Video, SessionPackage, TeamFile }
