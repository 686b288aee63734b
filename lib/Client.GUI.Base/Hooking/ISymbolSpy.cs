using System;

namespace Client.GUI.Base.Hooking
{
    /// <summary>
    /// Reports the symbol the user picks in the trading terminal; the terminal hands it in.
    /// </summary>
    public interface ISymbolSpy
    {
        event Action<string> SymbolSelected;
    }
}
