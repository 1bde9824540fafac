/*
 * Immutable record pairing a mode name, version and byte ID.
 */
namespace DRAVANOR.SerialIf;

/// <summary>
/// Equality compares all three values together.
/// </summary>
public record SerialIfMode(string Name, VersionExt Version, byte ID);
