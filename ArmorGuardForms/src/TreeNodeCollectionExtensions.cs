using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace ArmorGuard
{
    public static class TreeNodeCollectionExtensions
    {
        /// <summary>The full paths of the expanded nodes, at any depth.</summary>
        public static List<string> GetExpansionState(this TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(node => (node.IsExpanded ? new[] { node.FullPath } : new string[0]).Concat(node.Nodes.GetExpansionState())).ToList();
        }

        /// <summary>Expands again the nodes whose full paths are in the list.</summary>
        public static void SetExpansionState(this TreeNodeCollection nodes, List<string> savedExpansionState)
        {
            foreach (TreeNode node in nodes)
            {
                if (savedExpansionState.Contains(node.FullPath))
                {
                    node.Expand();
                }
                node.Nodes.SetExpansionState(savedExpansionState);
            }
        }
    }
}
