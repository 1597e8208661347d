/// <summary>
/// Where DLCManager.LoadDLC is. Loaded comes first: the state before any load is "not loading", so the first load runs.
/// </summary>
public enum DLCLoadState {
    Loaded,
    Loading
}
