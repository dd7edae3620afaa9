/*
 * Declares shared delegate signatures: a no-argument callback, sender callbacks carrying zero, one
 * or two results, and resolvers that map a path to a window, object or observable event.
 */
using System;

namespace Castle.Generics {
	// 0 argument delegate
	public delegate void Delegate();

	// sender delegates
	public delegate void SenderDelegate<T>( T sender );
	public delegate void SenderDelegateResult<T, TResult>( T sender, TResult result );
	public delegate void SenderDelegateResultResult<T, TResult1, TResult2>( T sender, TResult1 result1, TResult2 result2 );


	// Path Resolving Stuffs
	public delegate cuiWindow            WindowPathResolverDel( WindowPath path );
	public delegate object               ObjectPathResolverDel( string path );
	public delegate ObservableEventBase  ObservableEventPathResolverDel( string path );
}
