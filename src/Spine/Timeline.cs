#pragma warning disable 168
using System.Collections.Generic;
#if WINDOWS_STOREAPP
using System.Runtime.InteropServices.WindowsRuntime;
#endif

using Event = Spine.Event;

namespace Spine {
	public interface Timeline {
		void Apply (Skeleton skeleton, float lastTime, float time, List<Event> firedEvents, float alpha);
	}
}
