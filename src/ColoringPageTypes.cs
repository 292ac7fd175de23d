/// <summary>
/// Five kinds of page: clean or loaded, coloring or clear, plus mystery.
/// </summary>
public enum ColoringPageTypes { CleanColoringPage, LoadedColoringPage, CleanClearPage, LoadedClearPage, CleanMysteryPage }
