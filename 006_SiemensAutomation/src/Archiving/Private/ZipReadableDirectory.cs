/*
 * Zip-specific readable directory node. The ReadableDirectory base builds the tree and calls the
 * two factory overrides here. They produce ZipReadableFile entries, which need the archive to be a
 * ZipExtractor or the cast throws, and child directories whose parent is this node.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Siemens.Automation.Archiving.Private
{
    internal sealed class ZipReadableDirectory : ReadableDirectory
    {
        private ZipReadableDirectory(IPathProviderInternal parentDirectory, string name)
            : base(parentDirectory, name)
        {
        }

        public ZipReadableDirectory()
        {
        }

        protected override IFile CreateFile(IDirectory archive, string name, long size, DateTime timestamp)
        {
            return new ZipReadableFile((ZipExtractor)archive, this, name, size, timestamp);
        }

        protected override ReadableDirectory CreateDirectory(string name)
        {
            return new ZipReadableDirectory(this, name);
        }
    }
}
