namespace Brinolor.Scanner.GUI.Pages
{
    /// <summary>
    /// A tab told when it is left (false) or shown (true).
    /// </summary>
    public interface IActivatePage
    {
        void Active(bool active);
    }
}
