/*
 * Declares the empty Node base class for node types, an attribute carrying an autoInclude flag
 * that defaults to true, and an empty INode interface.
 */
using Valvalix.Models.Physical;
using System;
using System.Collections.Generic;

namespace Valvalix.Models.NodeModel
{
    public class Node { }

    public class NodePropertyAttribute : Attribute
    {
        public bool autoInclude { get; }

        public NodePropertyAttribute(bool autoInclude = true)
        {
            this.autoInclude = autoInclude;
        }
    }

    public interface INode
    {

    }
}
