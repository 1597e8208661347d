using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The level editor's hand works through SelectedObject: an object spawned from the palette is named, selected, put down
// by the next release, and its placing is recorded on LevelEditorPlayer's undo stack.
public class SelectedObjectTests : System.IDisposable
{
	GameObject _camera;
	LevelEditorPlayer _editor;

	public SelectedObjectTests()
	{
		// These lists and the counter are static and outlive each test, so they are reset here or
		// one test's objects would leak into the next.
		LevelEditorPlayer.UndoStack.Clear();
		LevelEditorPlayer.RedoStack.Clear();
		LevelEditorPlayer.CurrentSelectedObjects.Clear();
		LevelEditorPlayer.CurrentObjects.Clear();
		SelectedObject.CurrentObjectCount = 0;
		GameManager.CurrentMode = CurrentState.CreateMode;

		_camera = new GameObject("MainCamera");
		_camera.tag = "MainCamera";
		_camera.AddComponent<Camera>();
		// Inactive: the editor's hand subscribes to the GameManager's input when it starts, and these tests boot no GameManager.
		GameObject editor = new GameObject("Editor");
		editor.SetActive(false);
		_editor = editor.AddComponent<LevelEditorPlayer>();
	}

	public void Dispose()
	{
		Object.DestroyImmediate(_camera);
		Object.DestroyImmediate(_editor.gameObject);
	}

	static SelectedObject PlaceableObject(Vector2 position)
	{
		GameObject obj = new GameObject("Hut");
		obj.transform.position = position;
		obj.AddComponent<UniqueIdentificationComponent>();
		SelectedObject selected = obj.AddComponent<SelectedObject>();
		selected.SelectionOutline = new GameObject("Outline");
		selected.SelectionOutline.transform.SetParent(obj.transform);
		return selected;
	}

	[Fact]
	public void AnObjectSpawnedByAClickIsNamedSelectedPutDownByTheNextReleaseAndItsPlacingIsUndone()
	{
		// Worked number: with the counter at 7, the spawned object is named "8".
		SelectedObject.CurrentObjectCount = 7;
		SelectedObject hut = PlaceableObject(Vector2.zero);

		hut.Spawn(false);
		Assert.Equal("8", hut.name);
		Assert.Equal(new List<SelectedObject> { hut }, LevelEditorPlayer.CurrentSelectedObjects);
		Assert.True(hut.ClickAndDragComponent.FirstClick);

		hut.transform.position = new Vector3(3, 3, 0);
		hut.OnRelease();
		Assert.False(hut.ClickAndDragComponent.IsMoving());
		Assert.Equal(UndoType.Spawn, Assert.Single(Assert.Single(LevelEditorPlayer.UndoStack)).UndoAction);

		// Undoing a spawn deactivates the object and flags it deleted rather than destroying it,
		// so the test destroys it itself.
		_editor.UndoAction();
		Assert.False(hut.gameObject.activeSelf);
		Assert.True(hut.GetComponent<UniqueIdentificationComponent>().IsDeleted);

		Object.DestroyImmediate(hut.gameObject);
	}
}
