/*
 * COM interop enum for file open modes, numbered 0 to 2. TypeIdentifier marks it for type
 * equivalence with the embedded interop type.
 */
namespace Interop.QBXMLRP2
{
	using System;
	using System.Runtime.InteropServices;

	[Guid("1BF2FE55-3BE7-44F7-AEC4-157814B73ADB")]
	[TypeIdentifier("4351618F-9059-4A79-B638-DCB8B97B3262", "Interop.QBXMLRP2.QBFileMode")]
	public enum QBFileMode
	{
		qbFileOpenSingleUser,
		qbFileOpenMultiUser,
		qbFileOpenDoNotCare
	}
}
