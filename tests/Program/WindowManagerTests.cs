/*
 * Covers how the context menu service gets its window manager and how it builds menus. The first
 * test reads the export attributes of the ContextMenuService assembly with Mono.Cecil, without
 * loading its types. It also inspects the service's MEF import through a TypeCatalog. The second
 * test runs CreateContextMenu on a chain of Node objects and checks which ancestors contribute
 * shared items and in what order.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Runtime.Serialization;
using Armonia.UI.Menu;
using Armonia.UI.ViewModels.Menu;
using ArmoniaProManager.Framework;
using Caliburn.Micro;
using Mono.Cecil;
using PowersoftSDK.MVVM.Windows.Interfaces;
using PowersoftSDK.UI.ContextMenu;
using Xunit;

namespace ArmoniaProManager.Tests.Program
{
    // The window managers derive from Caliburn's WPF WindowManager and can't load here: their exports are read from the metadata.
    public class WindowManagerTests
    {
        [Fact]
        public void OnePartExportsTheWindowManagerSoMefCanBuildTheContextMenuServiceOnIt()
        {
            using var program = ModuleDefinition.ReadModule(typeof(ContextMenuService).Assembly.Location);
            // For each type, a list of the contract types named in its Export attributes, possibly
            // empty; contracts given as strings are ignored because only TypeReference arguments
            // are kept.
            var exports = program.Types.Select(type => type.CustomAttributes
                .Where(attribute => attribute.AttributeType.FullName == typeof(ExportAttribute).FullName)
                .SelectMany(attribute => attribute.ConstructorArguments.Select(argument => argument.Value).OfType<TypeReference>().Select(contract => contract.FullName)).ToList());
            // Single requires the service's part to declare exactly one import.
            var import = (ContractBasedImportDefinition)new TypeCatalog(typeof(ContextMenuService)).Parts.Single().ImportDefinitions.Single();

            // Exactly one type may export IWindowManagerEx, and that same type must also export
            // IWindowManager.
            Assert.Contains(typeof(IWindowManager).FullName, Assert.Single(exports, contracts => contracts.Contains(typeof(IWindowManagerEx).FullName)));
            Assert.Equal((AttributedModelServices.GetContractName(typeof(IWindowManagerEx)), ImportCardinality.ExactlyOne), (import.ContractName, import.Cardinality));
        }

        // No window manager can be made here (WPF) and it only shows the menu: the service is taken without one to build the menu.
        [Theory]
        [InlineData(true, "own|-|near|-|far")]
        [InlineData(false, "own")]
        public void AContextMenuTakesTheSharedItemsOfItsAncestorsUpToTheOneThatBreaksTheSharing(bool acceptsShared, string items)
        {
            // No constructor runs, so every field of the service keeps its default value.
            var service = (ContextMenuService)FormatterServices.GetUninitializedObject(typeof(ContextMenuService));
            var created = new List<ContextMenuEventArgs>();
            service.ContextMenuCreated += (s, e) => created.Add(e);
            // The chain is own, near, far and root, with far breaking the sharing.
            var provider = new Node("own", acceptsShared) { Parent = new Node("near") { Parent = new Node("far", breaks: true) { Parent = new Node("root") } } };

            var menu = (IContextMenu)ProgramSupport.Call(service, "CreateContextMenu", provider, "context");

            // Items are mapped to names, separators to "-" and anything else to "?"; with sharing
            // accepted, near and far each add a separator and their item, and root adds nothing.
            Assert.Equal(items, string.Join("|", menu.Items.Select(item => item is Node.Item named ? named.Name : item is Separator ? "-" : "?")));
            // The service sets the provider as the menu's parent and raises ContextMenuCreated
            // once with that menu.
            Assert.Same(provider, menu.Parent);
            Assert.Same(menu, Assert.Single(created).Menu);
        }

        /// <summary>
        /// Test node: its own menu and its shared items each hold one item with the node's name.
        /// </summary>
        class Node : IChild, IHaveContextMenu, IHaveSharedContextMenuItems
        {
            readonly string m_name;
            readonly bool m_acceptsShared;

            public Node(string name, bool acceptsShared = true, bool breaks = false)
            {
                m_name = name;
                m_acceptsShared = acceptsShared;
                BreaksContextMenuItemsSharing = breaks;
            }

            public object Parent { get; set; }
            public bool BreaksContextMenuItemsSharing { get; }
            /// <summary>
            /// Menu derives from Screen, which supplies the Parent property the service sets.
            /// </summary>
            public IContextMenu CreateContextMenu(object context) => new Menu { AcceptsSharedItems = m_acceptsShared, Items = { new Item(m_name) } };
            public IEnumerable<IMenuItem> CreateSharedContextMenuItems(object context) => new[] { new Item(m_name) };

            public class Item : IMenuItem
            {
                public Item(string name) => Name = name;
                public string Name { get; }
            }

            class Menu : Screen, IContextMenu
            {
                public bool AcceptsSharedItems { get; set; }
                public IList<IMenuItem> Items { get; } = new List<IMenuItem>();
            }
        }
    }
}
