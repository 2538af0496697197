namespace Brirario.Assertions {
	// Named by the using in WeakReference.cs; nothing in it is called.
}
