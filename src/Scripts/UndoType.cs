/// <summary>
/// The editor actions the undo and redo stacks of LevelEditorPlayer record.
/// </summary>
public enum UndoType
{
    /// <summary>The object was moved</summary>
    Transform,
    /// <summary>The object was placed</summary>
    Spawn,
    /// <summary>The object was deleted</summary>
    Delete,
    /// <summary>The object was flipped</summary>
    Flip
}
