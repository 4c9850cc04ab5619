// Stand-in for the Play Games native wrapper: only what src/GooglePlayGames/Native needs to build.
// There is no native library here and nothing in the game calls it.
using System;
using System.Runtime.InteropServices;

namespace GooglePlayGames.Native.Cwrapper
{
    public static class CommonErrorStatus
    {
        public enum ResponseStatus { VALID = 1, ERROR_INTERNAL = -2 }
    }

    public static class VideoManager
    {
        [DllImport("gpg")]
        public static extern void VideoManager_GetCaptureCapabilitiesResponse_Dispose(HandleRef self);
        [DllImport("gpg")]
        public static extern CommonErrorStatus.ResponseStatus VideoManager_GetCaptureCapabilitiesResponse_GetStatus(HandleRef self);
        [DllImport("gpg")]
        public static extern IntPtr VideoManager_GetCaptureCapabilitiesResponse_GetVideocapabilities(HandleRef self);
    }
}

namespace GooglePlayGames.Native.PInvoke
{
    public abstract class BaseReferenceHolder
    {
        readonly HandleRef self;
        protected BaseReferenceHolder(IntPtr pointer) { self = new HandleRef(this, pointer); }
        protected abstract void CallDispose(HandleRef selfPointer);
        protected HandleRef SelfPtr() => self;
    }

    public class NativeVideoCapabilities : BaseReferenceHolder
    {
        NativeVideoCapabilities(IntPtr pointer) : base(pointer) { }
        /// <summary>
        /// Empty here, where the real wrapper frees the native object.
        /// </summary>
        protected override void CallDispose(HandleRef selfPointer) { }
        public static NativeVideoCapabilities FromPointer(IntPtr pointer) => pointer == IntPtr.Zero ? null : new NativeVideoCapabilities(pointer);
    }
}
