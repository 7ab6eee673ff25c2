/*
 * Result carrying a public key URL, signature and salt bytes, and a timestamp, each in a public
 * field mirrored by a getter.
 */
using System.Runtime.CompilerServices;
 
public class GK_PlayerSignatureResult : ISN_Result {

	public string _PublicKeyUrl;
	public byte[] _Signature;
	public byte[] _Salt;
	public long _Timestamp;




	public string PublicKeyUrl {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {  return _PublicKeyUrl; }
	}

	/// <summary>
	/// Returns the stored array itself, so a caller's edits change this result's bytes.
	/// </summary>
	public byte[] Signature {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {  return _Signature; }
	}

	public byte[] Salt {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {  return _Salt; }
	}

	public long Timestamp {
		[MethodImpl(MethodImplOptions.NoInlining)]
		get {  return _Timestamp; }
	}

}
