/*
 * Holds one frame of features results: a frame number, a timestamp and a fixed inline array of ten
 * symbols, of which only the first symbolCount are meaningful. The indexer and the generic
 * enumerator stop at symbolCount, and Clone copies the whole frame through the native library.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace Veldanix.Arcolib
{
	[StructLayout(LayoutKind.Sequential)]
	public struct FeaturesSymbolFrame : ISymbolFrame<FeaturesSymbol>
	{
	
		// Imported methods
		
		[DllImport( "arco", CallingConvention = CallingConvention.Cdecl )]
		private static extern void FeaturesSymbolFrameCopyTo( ref FeaturesSymbolFrame src, ref FeaturesSymbolFrame dst );
		
		// Public methods
		
		public FeaturesSymbol this[int index]
		{
			get
			{
				// With symbolCount 1, only index 0 returns a symbol; index 1 or higher throws
				// IndexOutOfRangeException.
				if( index < this.symbolCount ){ return this.symbols[index]; }
				else{ throw new System.IndexOutOfRangeException("Index must never be greater or equal than symbolCount"); }
			}
		}
		
		public IEnumerator<FeaturesSymbol> GetEnumerator()
		{ for( int i = 0; i < this.symbolCount; i++ ){ yield return this[i]; } }
		
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{ return this.symbols.GetEnumerator(); }
		
		public FeaturesSymbolFrame Clone()
		{
			FeaturesSymbolFrame result = new FeaturesSymbolFrame();
			FeaturesSymbolFrameCopyTo( ref this, ref result );
			return result;
		}
		
		public int frameNumber;

		public long timestamp;

		public int symbolCount;

		[MarshalAs( UnmanagedType.ByValArray, SizeConst = 10, ArraySubType = UnmanagedType.Struct )]
		private FeaturesSymbol[] symbols;

	}
}
