/*
 * A typed wrapper over WeakReference whose Target casts to T. It yields null if the object was
 * collected or is not a T.
 */
using System;
using Brirario.Assertions;
using Brirario.Logging;
using System.Runtime.Serialization;

namespace Brirario.Utils {
	public class WeakReference<T> : WeakReference where T : class {
		public new T Target {
			get {
				return base.Target as T;
			}
		}
		
		public WeakReference(T instance) : base(instance) {}
		public WeakReference(T instance, bool trackResurrection) : base(instance, trackResurrection) {}
		public WeakReference(SerializationInfo info, StreamingContext context) : base(info, context) {}

		/// <summary>
		/// Returns false with a null target once the object is no longer alive.
		/// </summary>
		public bool TryGetTarget(out T target) {
			target = null;
			if(!IsAlive) {
				return false;
			}

			target = Target;
			return true;
		}
	}
}
