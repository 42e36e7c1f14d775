// The host (stubs/Device) plays the phone: it may reach the stand-in's own parts.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Device")]
