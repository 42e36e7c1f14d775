// Stand-in for Android.Runtime: the JNI handle ownership of the peer constructors and [GeneratedEnum].
using System;

namespace Android.Runtime
{
	public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public class GeneratedEnumAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Method)]
	public class RegisterAttribute : Attribute
	{
		/// <summary>
		/// The name is ignored in this stub, while the Xamarin.Android attribute keeps it in its
		/// Name property.
		/// </summary>
		public RegisterAttribute(string name) { }
	}
}

namespace Android
{
	/// <summary>Android's own resources (android.R).</summary>
	public sealed class Resource
	{
		public sealed class Id
		{
			public const int Home = 16908332;
		}
		public sealed class Style
		{
			public const int ThemeLightNoTitleBarFullscreen = 16973835;
		}
	}

	/// <summary>android.Manifest: the permissions the app asks for.</summary>
	public sealed class Manifest
	{
		public sealed class Permission
		{
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string Camera = "android.permission.CAMERA";
			public const string RecordAudio = "android.permission.RECORD_AUDIO";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
			public const string ReadPhoneState = "android.permission.READ_PHONE_STATE";
		}
	}
}
