/*
 * Contract for per-file operations on absolute paths: existence, creation, deletion, read and
 * write streams, size and last modified time. FileDeviceAccess is the disk-backed implementation.
 */
using System;
using System.IO;

namespace Siemens.Automation.FileIO.Private.Access {
    internal interface IFileAccess {
        Stream OpenRead(string absoluteFilePath);
        Stream OpenWrite(String absoluteFileName);
        bool FileExists(string absoluteFilePath);
        void CreateFile(string absoluteFilePath);
        void DeleteFile(string absoluteFilePath);
        long GetSizeFromFile(string absoluteFilePath);
        DateTime GetModifiedTimeFromFile(string absoluteFilePath);
    }
}
