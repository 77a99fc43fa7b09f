/*
 * Prints the library folder given on the command line as an indented tree, with each node's
 * validation errors under it, then the item count and the media types. The folder is set as the
 * only root in the shared engine config before the kernel is initialized through KernelHelper, and
 * then Print walks each main node depth-first.
 */
using System;
using System.Collections.Generic;
using MetaVideoEditorEvolved.Entity;
using MetaVideoEditorEvolved.Helper;

namespace MetaVideoEditorEvolved.Example
{
    /// <summary>
    /// Loads a library folder through IKernelHelper as a view model does, and prints what it holds.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("Usage: mono Example.exe <library folder>");
                return 1;
            }

            mveEngine.Config.Instance.RootFolders = new List<string> { args[0] };
            IKernelHelper kernelHelper = new KernelHelper();
            kernelHelper.InitKernel();

            foreach (var mediaItem in kernelHelper.RetrieveMainNodesAsMediaItems())
            {
                Print(kernelHelper, mediaItem, 0);
            }

            Console.WriteLine("Items: " + kernelHelper.ItemCount());
            // string.Join writes a null media type as an empty entry between the commas.
            Console.WriteLine("Media types: " + string.Join(", ", kernelHelper.ExtractAvailableMediaTypes()));
            return 0;
        }

        private static void Print(IKernelHelper kernelHelper, MediaItem mediaItem, int depth)
        {
            // Each level adds two spaces, and the type name loses its MediaItem suffix, so an
            // episode two levels down prints as four spaces followed by "Episode: Lost S01E02".
            Console.WriteLine(new string(' ', 2 * depth) + mediaItem.GetType().Name.Replace("MediaItem", string.Empty) + ": " + mediaItem.Name);
            var errors = kernelHelper.ValidateItem(mediaItem);
            if (errors.Length > 0)
            {
                Console.WriteLine(new string(' ', 2 * depth + 2) + "! " + errors);
            }

            foreach (var child in mediaItem.Childs)
            {
                Print(kernelHelper, child, depth + 1);
            }
        }
    }
}
