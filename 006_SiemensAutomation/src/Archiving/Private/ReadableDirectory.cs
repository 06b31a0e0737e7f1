/*
 * Directory node filled from a flat list of entry paths. BuildUp takes one entry's path segments,
 * finds or creates a subdirectory for each segment except the last, and turns the last segment
 * into a file. Subclasses choose the concrete file and directory types through CreateFile and
 * CreateDirectory.
 */
using System;
using System.Collections.Generic;

namespace Siemens.Automation.Archiving.Private
{
  internal abstract class ReadableDirectory : DirectoryBase
  {
    protected ReadableDirectory( IPathProviderInternal parentDirectory, string name )
      : base( parentDirectory, name )
    {
    }

    /// <summary>
    /// Root constructor: no parent and an empty name, giving empty internal and diagnostics paths.
    /// </summary>
    protected ReadableDirectory( )
      : this( null, string.Empty )
    {
    }

    internal void BuildUp( IDirectory archive, IList<string> path, DateTime timestamp, long size )
    {
      BuildUpInternal( archive, path, timestamp, size, 0 );
    }

    private void BuildUpInternal( IDirectory archive, IList<string> path, DateTime timestamp, long size, int startIndex )
    {
      // splitting "/" and "\" into empty strings
      string nextDirectoryName = path[startIndex];
      // Skips empty segments, so a leading separator or "a//b" creates no nameless directory. An
      // empty path list makes the first indexer throw ArgumentOutOfRangeException.
      while( string.IsNullOrEmpty( nextDirectoryName ) && ( startIndex = startIndex + 1 ) < path.Count )
      {
        nextDirectoryName = path[startIndex];
      }

      // Every remaining segment was empty. Example: ["a",""] from "a/" creates directory "a"; its
      // recursion then skips "" and stops here without adding a file.
      if( startIndex == path.Count )
        return;

      // The last segment becomes a file; a file name already present in this directory throws
      // ArgumentException.
      if( startIndex == path.Count - 1 )
      {
        AddFile( CreateFile( archive, nextDirectoryName, size, timestamp ) );
      }
      else
      {
        IDirectory dir = TryGetSubdirectory( nextDirectoryName );
        ReadableDirectory subdirectory;
        if( dir == null )
        {
          subdirectory = CreateDirectory( nextDirectoryName );
          AddSubdirectory( subdirectory );
        }
        else
        {
          // This cast holds when every subdirectory was added here through CreateDirectory.
          subdirectory = (ReadableDirectory) dir;
        }
        subdirectory.BuildUpInternal( archive, path, timestamp, size, startIndex + 1 );
      }
    }

    protected abstract IFile CreateFile( IDirectory archive, string name, long size, DateTime timestamp );

    protected abstract ReadableDirectory CreateDirectory( string name );
  }
}
