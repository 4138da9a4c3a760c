/*
 * Holds one requested move: whether a file or a directory is moved, with source and destination
 * paths that default to empty.
 */
using System;

namespace SelfUpdateHelper
{
    class MoveInfo
    {
        public enum Type
        {
            File = 0,

            Directory
        }

        public MoveInfo.Type MoveType { get; set; }

        public string srcPath { get; set; }

        public string destPath { get; set; }

        public MoveInfo()
        {
            MoveType = MoveInfo.Type.File;
            srcPath = "";
            destPath = "";
        }
    }
}
