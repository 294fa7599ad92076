/*
 * Builds and parses single-line tags with plain string concatenation, with no escaping or
 * attributes.
 */
using System;

public class VerySimpleXml {
	public static string Indent(int num) {
		string indentationLevel = "\t";
		// The tab string doubles on each pass, giving 2^(num-1) tabs: 1 gives 1, 2 gives 2, and 3
		// gives 4; num of 0 or less still gives one tab.
		for (int i = 0; i < num-1; i++) {
			indentationLevel = String.Concat (indentationLevel, indentationLevel);
		}
		return indentationLevel;
	}
	
	public static string StartNode(string nodeName) {
		return String.Concat ("<", nodeName, ">");
	}
	
	public static string StartNode(string nodeName, int indent) {
		return String.Concat (Indent (indent), StartNode (nodeName));
	}
	
	public static string EndNode(string nodeName) {
		return String.Concat ("</", nodeName, ">");
	}
	
	public static string EndNode(string nodeName, int indent) {
		return String.Concat (Indent (indent), EndNode (nodeName));
	}
	
	public static string NodeValue(string line, string nodeName) {
		string startNode = StartNode(nodeName);
		string endNode = EndNode(nodeName);
		
		// Expects both tags on the line, with the end tag after the start tag; for "<a>5</a>",
		// startIndex is 3 and the result is "5".
		int startIndex = line.IndexOf(startNode) + startNode.Length;
		return line.Substring(startIndex, line.IndexOf(endNode) - startIndex);
	}
}
