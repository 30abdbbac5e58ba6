/*
 * Extension methods that expose DownloadPath's _UnsafeAccess_ accessors under plain names. A null
 * path gives null for Url, FilePath, Version and Locations, and false for IsBuiltIn, IgnoreShared
 * and IsLinked, instead of throwing.
 */
using UnityEngine;

public static class WWWFile_DownloadPathExternalInterface
{
	public static string Url( this WWWFile.DownloadPath path )
	{
		return path != null ? path._UnsafeAccess_Url() : null ;
	}

	public static string FilePath( this WWWFile.DownloadPath path )
	{
		return path != null ? path._UnsafeAccess_FilePath() : null ;
	}

	public static string Version( this WWWFile.DownloadPath path )
	{
		return path != null ? path._UnsafeAccess_Version() : null ;
	}

	public static bool IsBuiltIn( this WWWFile.DownloadPath path )
	{
		return path != null ? path._UnsafeAccess_IsBuiltIn() : false ;
	}

	public static bool IgnoreShared( this WWWFile.DownloadPath path )
	{
		return path != null ? path._UnsafeAccess_IgnoreShared() : false ;
	}

	public static bool IsLinked( this WWWFile.DownloadPath path )
	{
		return path != null ? path._UnsafeAccess_IsLinked() : false ;
	}

	public static WWWFile.Location[] Locations( this WWWFile.DownloadPath path )
	{
		return path != null ? path._UnsafeAccess_Locations() : null ;
	}
}
