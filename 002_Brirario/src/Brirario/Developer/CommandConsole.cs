/*
 * A developer console built entirely in code as a Unity UI panel. Construct creates the
 * GameObject, lays out a scrolling text output above a single-line input field, and leaves it
 * hidden until Open. A submitted line is added to a history the arrow keys can walk and echoed to
 * the output. It is then split on spaces and looked up first among the built-in commands, then
 * among the DevTool's commands. Its arguments are converted to the command's parameter types
 * before the command is invoked. WriteLine feeds a bounded line buffer that the per-frame update
 * turns into text, then scrolls to the bottom once the frame has ended.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using DradeLio;
using Brirario.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace Brirario.Developer
{
	[RequireComponent(typeof(RectTransform))]
	class CommandConsole : MonoBehaviour, IUpdatable
	{
		public bool IsOpen { get; private set; }
		/// <summary>
		/// RequireComponent makes AddComponent replace the plain Transform with a RectTransform, so
		/// the cast succeeds. _rectTransform must be assigned before Setup, which lays it out.
		/// Deactivating the object last means the console starts hidden, matching IsOpen being
		/// false.
		/// </summary>
		public static CommandConsole Construct()
		{
			var g = new GameObject("Command Console");
			var cc = g.AddComponent<CommandConsole>();
			cc._rectTransform = g.transform as RectTransform;
			cc.Setup();
			g.SetActive(false);
			return cc;
		}

		private Scheduler _scheduler;
		/// <summary>
		/// Output lines, oldest first; WriteLine keeps at most 100.
		/// </summary>
		private readonly LinkedList<string> _buffer = new LinkedList<string>();
		/// <summary>
		/// Built-in commands by name; ProcessCommand and HelpCommand check these before the
		/// DevTool's commands, so a built-in shadows a DevTool command of the same name.
		/// </summary>
		private readonly Dictionary<string, BaseCommandItem> _builtIn = new Dictionary<string, BaseCommandItem>();
		/// <summary>
		/// Every non-empty submitted line in order, duplicates included; nothing ever removes
		/// entries.
		/// </summary>
		private readonly List<string> _commandBuffer = new List<string>();
		private RectTransform _rectTransform;
		private ScrollRect _scrollRect;
		private Text _output;
		/// <summary>
		/// Yielding this resumes ScrollToBottom after the frame has rendered, by which point layout
		/// has resized the content.
		/// </summary>
		private static WaitForEndOfFrame _wait = new WaitForEndOfFrame();
		/// <summary>
		/// Set by WriteLine and cleared by Update, so many writes in one frame cause one rebuild.
		/// While the console is closed the flag stays set until the next open frame.
		/// </summary>
		private bool _needsScrollUpdate;

		/// <summary>
		/// Registers with the scheduler and fills the built-in table, then builds the UI hierarchy:
		/// panel, then Scroll, Viewport, Content and Output, then InputBar with Prompt and Input.
		/// </summary>
		private void Setup()
		{
			_scheduler = ServiceLocator.Find<Scheduler>();
			_scheduler.Schedule(this);
			AddBuiltinCommands();

			_rectTransform.pivot = new Vector2(0.5f, 1);
			_rectTransform.anchorMin = new Vector2(0, 1);
			_rectTransform.anchorMax = new Vector2(1, 1);
			// The panel hangs from the top edge at full width, and its height is fixed from the
			// screen height at setup time. For example, a 1080-high screen gives an offset of
			// -432, so the panel is 432 units tall.
			_rectTransform.offsetMin = new Vector2(0, -Screen.height * 0.4f);
			_rectTransform.offsetMax = new Vector2(0, 0);

			var background = gameObject.AddComponent<Image>();
			background.color = new Color(0.35f, 0.35f, 0.35f, 0.35f);
			background.raycastTarget = true;

			// childForceExpandHeight is off so the scroll area (flexibleHeight 1) takes the
			// leftover height while the input bar keeps its 40.
			var layout = gameObject.AddComponent<VerticalLayoutGroup>();
			layout.childForceExpandHeight = false;
			layout.padding.left = layout.padding.right = 5;

			var scroll = new GameObject("Scroll");
			scroll.AddComponent<RectTransform>();
			_scrollRect = scroll.AddComponent<ScrollRect>();
			_scrollRect.horizontal = false;
			_scrollRect.vertical = true;
			scroll.AddComponent<LayoutElement>().flexibleHeight = 1;
			scroll.transform.SetParent(_rectTransform, false);

			// Mask clips the content to the viewport. It needs the Image as its graphic, which
			// showMaskGraphic hides.
			var viewport = new GameObject("Viewport");
			var viewportRect = viewport.AddComponent<RectTransform>();
			viewport.transform.SetParent(scroll.transform, false);
			viewport.AddComponent<Image>();
			viewport.AddComponent<Mask>().showMaskGraphic = false;
			viewportRect.pivot = new Vector2(0, 1);
			viewportRect.anchorMin = Vector2.zero;
			viewportRect.anchorMax = Vector2.one;
			viewportRect.offsetMin = Vector2.zero;
			viewportRect.offsetMax = Vector2.zero;

			// Content is anchored and pivoted at the top, and its ContentSizeFitter sets its
			// height to the text's preferred height. It therefore grows downward and becomes
			// scrollable once it is taller than the viewport.
			var content = new GameObject("Content");
			var contentRect = content.AddComponent<RectTransform>();
			content.transform.SetParent(viewport.transform, false);
			contentRect.pivot = new Vector2(0, 1);
			contentRect.anchorMin = new Vector2(0, 1);
			contentRect.anchorMax = new Vector2(1, 1);
			contentRect.offsetMin = Vector2.zero;
			contentRect.offsetMax = Vector2.zero;
			content.AddComponent<VerticalLayoutGroup>();
			content.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

			_scrollRect.content = contentRect;
			_scrollRect.viewport = viewportRect;

			var fontHandle = Resources.Load<Font>("DevToolFont");

			var output = new GameObject("Output");
			var outputRect = output.AddComponent<RectTransform>();
			outputRect.SetParent(contentRect, false);
			outputRect.anchorMin = Vector2.zero;
			outputRect.anchorMax = Vector2.one;
			outputRect.offsetMin = Vector2.zero;
			outputRect.offsetMax = Vector2.zero;
			// One Text holds the whole buffer joined by newlines. It wraps horizontally, and its
			// own fitter sets its height.
			_output = output.AddComponent<Text>();
			_output.font = fontHandle;
			_output.fontSize = 20;
			_output.color = Color.white;
			_output.horizontalOverflow = HorizontalWrapMode.Wrap;
			output.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

			// The input bar is 40 high. The prompt is fixed at 14 wide, and the input's
			// flexibleWidth lets it fill the remaining width.
			var rowObject = new GameObject("InputBar");
			rowObject.AddComponent<RectTransform>();
			var row = rowObject.AddComponent<LayoutElement>();
			row.preferredHeight = row.minHeight = 40;
			rowObject.transform.SetParent(_rectTransform, false);
			var rowLayout = rowObject.AddComponent<HorizontalLayoutGroup>();
			rowLayout.childForceExpandWidth = rowLayout.childForceExpandHeight = false;

			var prompt = new GameObject("Prompt");
			prompt.AddComponent<RectTransform>();
			var promptElement = prompt.AddComponent<LayoutElement>();
			promptElement.preferredWidth = promptElement.minWidth = 14;
			promptElement.minHeight = 40;
			prompt.transform.SetParent(rowObject.transform, false);
			var promptText = prompt.AddComponent<Text>();
			promptText.text = ">";
			promptText.font = fontHandle;
			promptText.fontSize = 20;
			promptText.alignment = TextAnchor.MiddleLeft;
			promptText.color = Color.white;

			var inputObject = new GameObject("Input");
			inputObject.AddComponent<RectTransform>();
			var inputElement = inputObject.AddComponent<LayoutElement>();
			inputElement.flexibleWidth = 1;
			inputElement.minHeight = 40;
			inputObject.transform.SetParent(rowObject.transform, false);
			_inputField = inputObject.AddComponent<InputField>();
			_inputField.textComponent = _input = inputObject.AddComponent<Text>();
			_input.font = fontHandle;
			_input.fontSize = 20;
			_input.alignment = TextAnchor.MiddleLeft;
			_input.color = Color.white;
			_inputField.inputType = InputField.InputType.Standard;
			_inputField.lineType = InputField.LineType.SingleLine;
			// onEndEdit fires whenever editing ends, not only on Enter; OnInputEnded filters that
			// in the editor.
			_inputField.onEndEdit.AddListener(OnInputEnded);
		}

		private void OnDestroy()
		{
			_scheduler.Unschedule(this);
		}

		/// <summary>
		/// Joins the buffer with '\n' (no trailing newline) into the output text. It waits for the
		/// end of the frame so the fitters have grown the content, then sets the normalized
		/// position to 0, which is the bottom of a vertical ScrollRect.
		/// </summary>
		private IEnumerator ScrollToBottom()
		{
			var content = new StringBuilder();
			for (var node = _buffer.First; node != null; node = node.Next)
			{
				if (content.Length != 0)
					content.Append('\n');
				content.Append(node.Value);
			}
			_output.text = content.ToString();
			yield return _wait;
			_scrollRect.verticalNormalizedPosition = 0;
		}

		/// <summary>
		/// Does nothing while closed. History navigation needs the input focused and a non-empty
		/// history; _currentCommand runs from 0 to Count, where Count means past the newest entry
		/// with an empty field. With history [a, b], Up shows b (1), Up shows a (0), and a further
		/// Up stays on a. Down then shows b (1), and another Down reaches 2 and clears the field.
		/// </summary>
		void IUpdatable.Update(float dt)
		{
			if (!IsOpen)
				return;
			if (_needsScrollUpdate)
			{
				_needsScrollUpdate = false;
				StartCoroutine(ScrollToBottom());
			}
			if (_inputField.isFocused && _commandBuffer.Count != 0)
			{
				if (Input.GetKeyDown(KeyCode.UpArrow))
				{
					if (_currentCommand > 0)
						_currentCommand--;
					if (_currentCommand >= 0)
					{
						_inputField.text = _commandBuffer[_currentCommand];
						_inputField.caretPosition = _inputField.text.Length;
					}
				}
				else if (Input.GetKeyDown(KeyCode.DownArrow))
				{
					if (_currentCommand < _commandBuffer.Count)
						_currentCommand++;
					if (_currentCommand < _commandBuffer.Count)
					{
						_inputField.text = _commandBuffer[_currentCommand];
						_inputField.caretPosition = _inputField.text.Length;
					}
					else
						_inputField.text = "";
				}
			}
		}
		#region built-ins

		/// <summary>
		/// Every built-in has order 0. The dictionary keys are what help lists and what
		/// ProcessCommand matches.
		/// </summary>
		private void AddBuiltinCommands()
		{
			// Utilities
			_builtIn["clear"] = new CommandItem(ClearConsole, "clear", 0) { HelpText = "Clear the console window" };
			_builtIn["exit"] = new CommandItem(ExitConsole, "exit", 0) { HelpText = "Close the console" };
			_builtIn["echo"] = new CommandItem<string>(EchoCommand, "echo", 0) { HelpText = "Echo the input" };
			_builtIn["help"] = new CommandItem<string>(HelpCommand, "help", 0) { HelpText = "Show the help screen" };

			// Properties
			_builtIn["get"] = new CommandItem<string>(GetCommand, "get", 0) { HelpText = "Get a value" };
			_builtIn["set"] = new CommandItem<string, string>(SetCommand, "set", 0) { HelpText = "Set a value" };

			// Debug
			_builtIn["log"] = new CommandItem<string>(LogCommand, "log", 0) { HelpText = "Show a log" };
		}

		/// <summary>
		/// Clears the text directly instead of waiting for Update, since the now-empty buffer sets
		/// no rebuild flag.
		/// </summary>
		private void ClearConsole()
		{
			_buffer.Clear();
			_output.text = "";
			_scrollRect.verticalNormalizedPosition = 0;
		}

		private void ExitConsole()
		{
			Close();
		}

		/// <summary>
		/// Replaces each ${name} with the value TryGetValue finds, or "(null)" when the name is
		/// unknown or its value is null. For example, "hp is ${hp}" with hp = 5 prints "hp is 5".
		/// Replace swaps every occurrence, so a repeated name is handled on its first match.
		/// </summary>
		private void EchoCommand(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;

			var matches = new Regex(@"\$\{([a-zA-Z][a-zA-Z0-9_]*)\}").Matches(text);
			foreach (Match match in matches)
			{
				var varName = match.Groups[1].Value;
				object value;
				TryGetValue(varName, out value);
				text = text.Replace("${" + varName + "}", value == null ? "(null)" : value.ToString());
			}

			WriteLine(text);
		}

		/// <summary>
		/// With no name, prints one line of built-in names followed by DevTool command names. Each
		/// group is sorted on its own, so the two are concatenated, not merged. With a name, the
		/// built-in is used first and then the DevTool command.
		/// </summary>
		private void HelpCommand(string commandName)
		{
			var devTool = ServiceLocator.Find<DevTool>();
			if (string.IsNullOrEmpty(commandName))
			{
				var allNames = new StringBuilder();
				var sortedNames = new List<string>();
				sortedNames.AddRange(_builtIn.Keys);
				sortedNames.Sort((a, b) => a.CompareTo(b));
				for (var i = 0; i < sortedNames.Count; ++i)
				{
					if (allNames.Length != 0)
						allNames.Append(", ");
					allNames.Append(sortedNames[i]);
				}
				sortedNames.Clear();
				sortedNames.AddRange(devTool.ConsoleCommandNames);
				sortedNames.Sort((a, b) => a.CompareTo(b));
				for (var i = 0; i < sortedNames.Count; ++i)
				{
					if (allNames.Length != 0)
						allNames.Append(", ");
					allNames.Append(sortedNames[i]);
				}

				WriteLine("  " + allNames);
				return;
			}

			BaseCommandItem item;
			if (!_builtIn.TryGetValue(commandName, out item))
				item = devTool.GetCommand(commandName);
			if (item == null)
			{
				WriteLine("Unknown command: " + commandName);
				return;
			}
			
			WriteLine("  " + commandName + ": " + item.HelpText);
		}

		/// <summary>
		/// Checks DevTool properties before plain values, so a property wins when both share a
		/// name. A true result can still carry a null value.
		/// </summary>
		private bool TryGetValue(string commandName, out object value)
		{
			var devTool = ServiceLocator.Find<DevTool>();
			var prop = devTool.GetProperty(commandName);
			if (prop != null)
			{
				value = prop.Value;
				return true;
			}
			if (devTool.HasValue(commandName))
			{
				value = devTool.GetValue(commandName);
				return true;
			}

			value = null;
			return false;
		}

		/// <summary>
		/// An empty name prints every property and value; otherwise it prints "name = value".
		/// </summary>
		private void GetCommand(string commandName)
		{
			if (string.IsNullOrEmpty(commandName))
			{
				ShowAllProperties();
				return;
			}

			object value;
			if (!TryGetValue(commandName, out value))
			{
				WriteLine("Unknown value: " + commandName);
				return;
			}
			WriteLine(commandName + " = " + (value != null ? value.ToString() : "(null)"));
		}

		/// <summary>
		/// An existing property is written only if CanWrite allows it, and it receives the raw
		/// string. Any other name is passed to SetValue without a prior lookup.
		/// </summary>
		private void SetCommand(string commandName, string value)
		{
			if (string.IsNullOrEmpty(commandName))
			{
				ShowAllProperties();
				return;
			}

			var devTool = ServiceLocator.Find<DevTool>();
			var prop = devTool.GetProperty(commandName);
			if (prop != null)
			{
				if (!prop.CanWrite)
				{
					WriteLine("Cannot set value of " + commandName);
					return;
				}

				prop.Value = value;
				return;
			}

			devTool.SetValue(commandName, value);
		}

		/// <summary>
		/// With no name, lists the sorted context names on one line. Otherwise each history entry
		/// is written as its own line, so with the 100-line cap only the newest entries remain
		/// visible.
		/// </summary>
		private void LogCommand(string contextName)
		{

			if (string.IsNullOrEmpty(contextName))
			{
				var allNames = new List<string>(DiagnosticContext.ContextNames);
				allNames.Sort((a, b) => a.CompareTo(b));
				var output = new StringBuilder();
				for (var i = 0; i < allNames.Count; ++i)
				{
					if (i != 0)
						output.Append(", ");
					output.Append(allNames[i]);
				}
				WriteLine("  " + output);
				return;
			}

			var context = DiagnosticContext.GetContext(contextName);
			if (context == null)
			{
				WriteLine("No such context: " + contextName);
				return;
			}

			var enumerator = context.History.GetEnumerator();
			while (enumerator.MoveNext())
				WriteLine(enumerator.Current);
		}

		/// <summary>
		/// Properties and values are merged and sorted, then each is printed through GetCommand. A
		/// name present in both lists appears twice, both times showing the property's value.
		/// </summary>
		private void ShowAllProperties()
		{
			var devTool = ServiceLocator.Find<DevTool>();
			var allValueNames = new List<string>();
			allValueNames.AddRange(devTool.PropertyNames);
			allValueNames.AddRange(devTool.ValueNames);
			allValueNames.Sort((a, b) => a.CompareTo(b));
			for (var i = 0; i < allValueNames.Count; ++i)
			{
				GetCommand(allValueNames[i]);
			}

		}

		/// <summary>
		/// Numbers and bools go through Parse, which throws on bad text. Enums match a member
		/// case-insensitively, either bare or prefixed with the type name, so "red" or "Color.Red"
		/// both find Color.Red. Any other type, or an enum text with no match, returns the string
		/// unchanged.
		/// </summary>
		private object ConvertValue(string value, Type type)
		{
			if (type == typeof(float))
				return float.Parse(value);
			if (type == typeof(double))
				return double.Parse(value);
			if (type == typeof(int))
				return int.Parse(value);
			if (type == typeof(bool))
				return bool.Parse(value);
			if (type.IsEnum)
			{
				var test = value.ToLower();
				var members = type.GetMembers(BindingFlags.Public | BindingFlags.Static);
				for (var i = 0; i < members.Length; ++i)
				{
					if (members[i].Name.ToLower() == test || (type.Name + "." + members[i].Name).ToLower() == test)
						return Enum.Parse(type, members[i].Name);
				}
			}

			return value;
		}

		#endregion

		#region console

		/// <summary>
		/// Repeated calls do nothing. The object is activated before focusing the field.
		/// </summary>
		public void Open()
		{
			if (IsOpen)
				return;
			IsOpen = true;
			gameObject.SetActive(true);
			_inputField.ActivateInputField();
		}

		public void Close()
		{
			if (!IsOpen)
				return;
			IsOpen = false;
			gameObject.SetActive(false);
			_inputField.DeactivateInputField();
		}

		/// <summary>
		/// History cursor from 0 to _commandBuffer.Count; see Update.
		/// </summary>
		private int _currentCommand;
		private InputField _inputField;
		private Text _input;

		private void OnInputEnded(string value)
		{
			// In the editor a line is only run if Return or keypad Enter is held, so ending an
			// edit any other way does nothing. Outside the editor every end of edit is treated as
			// a submit.
			if (Application.isEditor && !Input.GetKey(KeyCode.Return) && !Input.GetKey(KeyCode.KeypadEnter))
				return;
			_inputField.text = "";
			if (string.IsNullOrEmpty(value))
				return;
			// Focus is restored only for non-empty lines. The cursor then moves past the newest
			// entry, and the line is echoed before its command runs.
			_inputField.ActivateInputField();
			_commandBuffer.Add(value);
			_currentCommand = _commandBuffer.Count;
			WriteLine(value);
			ProcessCommand(value);
		}

		// returns true if success, otherwise we had a problem
		private bool GetParameters(string[] parts, int current, List<object> parameters)
		{
			// Rejoins space-split parts into quoted arguments; each empty part inside quotes, from
			// repeated spaces, adds one space. On an opening quote the quote is stripped and the
			// same slot is reprocessed, so a single word in quotes opens and closes in one pass.
			// Example: ["\"hello", "world\""] yields one argument, "hello world". The parts array
			// is modified in place. An unclosed quote writes an error and returns false.
			var inQuote = false;
			StringBuilder quoted = null;
			while (current < parts.Length)
			{
				var part = parts[current++];
				if (string.IsNullOrEmpty(part))
				{
					if (inQuote)
						quoted.Append(' ');
					continue;
				}

				if (!inQuote)
				{
					if (part[0] == '"')
					{
						inQuote = true;
						quoted = new StringBuilder();
						current--;
						parts[current] = part.Substring(1);
						continue;
					}

					parameters.Add(part);
					continue;
				}

				// Only the last character closes a quote, and quotes in the middle of a word stay
				// in the text.
				if (part[part.Length - 1] == '"')
				{
					if (quoted.Length != 0)
						quoted.Append(' ');
					quoted.Append(part.Substring(0, part.Length - 1));
					parameters.Add(quoted.ToString());
					quoted = null;
					inQuote = false;
					continue;
				}

				if (quoted.Length != 0)
					quoted.Append(' ');
				quoted.Append(part);
			}

			if (inQuote)
			{
				WriteLine("Could not terminate open string");
				return false;
			}

			return true;
		}

		private void ProcessCommand(string commandLine)
		{
			var parts = commandLine.Split(' ');
			if (parts.Length == 0)
				return;
			var current = 0;
			// Skips empty parts left by leading spaces and leaves current just past the command
			// name. For "  get hp", parts are ["", "", "get", "hp"], the name is "get" and current
			// is 3.
			string commandName; for (commandName = parts[current++]; string.IsNullOrEmpty(commandName) && current < parts.Length; commandName = parts[current++]) ;
			if (string.IsNullOrEmpty(commandName))
				return;

			BaseCommandItem item = null;
			if (!_builtIn.TryGetValue(commandName, out item))
				item = ServiceLocator.Find<DevTool>().GetCommand(commandName);
			if (item == null)
			{
				WriteLine("Unknown command: " + commandName);
				return;
			}

			
			var parameters = new List<object>();
			if (!GetParameters(parts, current, parameters))
				return;

			try
			{
				// A command taking one string receives all arguments joined by single spaces. So
				// "echo a   b" passes "a b", while spacing inside quotes is kept.
				if (item.NumParams == 1 && item.GetParameterType(0) == typeof(string))
				{
					var testString = string.Join(" ", parameters.Select(x => x.ToString()).ToArray());
					parameters.Clear();
					parameters.Add(testString);
				}

				// Only the first NumParams arguments are converted; extra arguments stay strings.
				for (var i = 0; i < parameters.Count && i < item.NumParams; i++)
				{
					parameters[i] = BaseCommandItem.ChangeType(parameters[i], item.GetParameterType(i));
				}

				// Non-void results are printed; a null result prints "(null) " followed by the
				// return type.
				var result = item.Invoke(parameters);
				if (typeof(void) != item.ReturnType)
				{
					if (result == null)
						WriteLine("(null) " + item.ReturnType);
					else
						WriteLine(result.ToString());
				}
			}
			catch (Exception e)
			{
				// Reflection wraps exceptions thrown by the invoked method, so the inner message
				// is shown when there is one.
				WriteLine("Error: " + (e.InnerException != null ? e.InnerException.Message : e.Message));
			}
		}
		#endregion

		/// <summary>
		/// Appends, drops the oldest lines beyond 100, and defers the on-screen update to the next
		/// Update while the console is open.
		/// </summary>
		public void WriteLine(string line)
		{
			_buffer.AddLast(line);
			while (_buffer.Count > 100)
				_buffer.RemoveFirst();
			_needsScrollUpdate = true;
		}
	}

	/// <summary>
	/// A named node holding commands, properties and subgroups. Dictionaries index them by name,
	/// and lists keep them for ordered display; the lists are sorted only when a getter is read
	/// after a change.
	/// </summary>
	class CommandGroup
	{
		public string Name { get; private set; }
		/// <summary>
		/// The getters return the internal lists themselves, not copies.
		/// </summary>
		public List<CommandGroup> Groups { get { RefreshSortedLists(); return _sortedGroups; } }
		public List<BaseCommandItem> Items { get { RefreshSortedLists(); return _sortedItems; } }
		public List<BasePropertyItem> Properties { get { RefreshSortedLists(); return _sortedProps; } }

		private readonly Dictionary<string, CommandGroup> _groupsByName = new Dictionary<string, CommandGroup>();
		private readonly Dictionary<string, BaseCommandItem> _itemsByName = new Dictionary<string, BaseCommandItem>();
		private readonly Dictionary<string, BasePropertyItem> _propsByName = new Dictionary<string, BasePropertyItem>();
		private readonly List<CommandGroup> _sortedGroups = new List<CommandGroup>();
		private readonly List<BaseCommandItem> _sortedItems = new List<BaseCommandItem>();
		private readonly List<BasePropertyItem> _sortedProps = new List<BasePropertyItem>();
		private bool _dirty = true;

		public CommandGroup(string name)
		{
			Name = name;
		}

		public bool HasItem(string name)
		{
			return _itemsByName.ContainsKey(name);
		}

		/// <summary>
		/// A second item with an existing name replaces the dictionary entry but is still appended
		/// to the list, so the list holds both.
		/// </summary>
		public void Add(BaseCommandItem item)
		{
			if (item == null)
				return;
			_itemsByName[item.Name] = item;
			_sortedItems.Add(item);
			_dirty = true;
		}

		public void Add(BasePropertyItem property)
		{
			if (property == null)
				return;
			_propsByName[property.Name] = property;
			_sortedProps.Add(property);
			_dirty = true;
		}

		public CommandGroup GetOrCreateGroup(string name)
		{
			CommandGroup group = null;
			if (!_groupsByName.TryGetValue(name, out group))
			{
				group = new CommandGroup(name);
				_groupsByName[name] = group;
				_sortedGroups.Add(group);
				_dirty = true;
			}
			return group;
		}

		/// <summary>
		/// Items and properties sort by Order, then by Name; for example, (0, "b") comes before (1,
		/// "a"). Groups sort by name alone.
		/// </summary>
		private void RefreshSortedLists()
		{
			if (!_dirty)
				return;
			_dirty = false;
			_sortedItems.Sort((a, b) =>
			{
				if (a.Order != b.Order)
					return a.Order.CompareTo(b.Order);
				return a.Name.CompareTo(b.Name);
			});

			_sortedProps.Sort((a, b) =>
			{
				if (a.Order != b.Order)
					return a.Order.CompareTo(b.Order);
				return a.Name.CompareTo(b.Name);
			});

			_sortedGroups.Sort((a, b) => a.Name.CompareTo(b.Name));
		}
	}

	abstract class BaseCommandItem
	{
		public string Name { get; private set; }
		public int Order { get; private set; }
		public string HelpText { get; set; }
		internal object[] Parameters { get; set; }

		public abstract int NumParams { get; }
		public virtual Type ReturnType { get { return typeof(void); } }

		public BaseCommandItem(string name, int order)
		{
			Name = name;
			Order = order;
		}

		/// <summary>
		/// Strings bound for bool, int, float or double go through Parse. Everything else goes to
		/// Convert.ChangeType, and any exception reaches ProcessCommand's handler.
		/// </summary>
		public static object ChangeType(object value, Type type)
		{
			var valueAsString = value as string;
			if (valueAsString != null)
			{
				if (type == typeof(bool))
					return bool.Parse(valueAsString);
				if (type == typeof(int))
					return int.Parse(valueAsString);
				if (type == typeof(float))
					return float.Parse(valueAsString);
				if (type == typeof(double))
					return double.Parse(valueAsString);
			}
			return Convert.ChangeType(value, type);
		}

		public abstract Type GetParameterType(int index);

		public abstract object Invoke(List<object> parameters);
	}

	/// <summary>
	/// Wraps a MethodInfo. Its parameter and return types come straight from the method's
	/// signature.
	/// </summary>
	class ReflectedCommandItem : BaseCommandItem
	{
		private readonly MethodInfo _methodInfo;
		private readonly ParameterInfo[] _paramInfos;

		public override int NumParams { get { return _paramInfos.Length; } }
		public override Type ReturnType { get { return _methodInfo.ReturnType; } }

		public ReflectedCommandItem(MethodInfo action, string name, int order)
			: base(name, order)
		{
			_methodInfo = action;
			_paramInfos = action.GetParameters();
		}

		public override Type GetParameterType(int index)
		{
			// An out-of-range index reports void rather than throwing.
			return (index >= 0 && index < _paramInfos.Length) ? _paramInfos[index].ParameterType : typeof(void);
		}

		public override object Invoke(List<object> parameters)
		{
			for (var i = 0; i < _paramInfos.Length; ++i)
			{
				// Missing trailing arguments are filled with the default value of their type.
				if (parameters.Count <= i)
					parameters.Add(_paramInfos[i].ParameterType.IsValueType ? Activator.CreateInstance(_paramInfos[i].ParameterType) : null);
			}
			// The null target means only static methods can be invoked.
			return _methodInfo.Invoke(null, parameters.ToArray());
		}
	}

	/// <summary>
	/// Wraps a parameterless delegate. Arguments are ignored, and the void return type means
	/// ProcessCommand prints nothing.
	/// </summary>
	class CommandItem : BaseCommandItem
	{
		public Action Action { get; private set; }
		public override int NumParams { get { return 0; } }

		public CommandItem(Action action, string name, int order)
			: base(name, order)
		{
			Action = action;
		}

		public override Type GetParameterType(int index)
		{
			return typeof(void);
		}

		public override object Invoke(List<object> parameters)
		{
			Action();
			return null;
		}
	}
}
