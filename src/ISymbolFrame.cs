using System.Collections.Generic;
namespace Veldanix.Arcolib
{
	/// <summary>
	/// Symbols of one ISymbol type, readable both by index and by enumeration.
	/// </summary>
	public interface ISymbolFrame<T> : IEnumerable<T> where T : ISymbol
	{
		T this[int index]{ get; }
	}
}
