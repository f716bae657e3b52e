using System.Runtime.Serialization;
using System.Text;
using Velteto.DomainComposition;
using Velteto.DomainComposition.Json;
using Xunit;

namespace Velteto.CmcSwift.Tests.DomainComposition;

public class DomainSerializerTests
{
    [DataContract]
    public sealed class Item : Composite
    {
        [DataMember] private string name;

        public Item(string name) : base(false) => this.name = name;

        private Item() : base(true) => name = "";

        public string Name => name;
    }

    [DataContract]
    public sealed class TestRoot : Root
    {
        [DataMember] private readonly ContainedList<Item> items;
        [DataMember] private Item? selected;

        private TestRoot(bool isDeserializing) : base(isDeserializing) => items = new ContainedList<Item>(this);

        private TestRoot() : this(true)
        {
        }

        public static TestRoot Create() => Create(() => new TestRoot(false) { Items = { new Item("a"), new Item("b") } });

        public ContainedList<Item> Items => items;

        public Item? Selected
        {
            get => selected;
            set => SetProperty(ref selected, value);
        }
    }

    private static DomainSerializer CreateSerializer(int minor) => new(new Version(1, minor, 0, 0), [],
        new DomainMigrationBuilder().AddMigrationStep(new MigrationStep(new Version(1, 1), x => false)).Build());

    [Fact]
    public void RoundTripKeepsValuesAndSharedReferences()
    {
        var root = TestRoot.Create();
        root.Selected = root.Items[1];
        using var stream = new MemoryStream();
        CreateSerializer(2).Serialize(stream, root);

        stream.Position = 0;
        var loaded = CreateSerializer(2).Deserialize<TestRoot>(stream);
        Assert.Equal(["a", "b"], loaded.Items.Select(x => x.Name));
        Assert.Same(loaded.Items[1], loaded.Selected);
        Assert.Same(loaded, CompositeTreeHelper.GetParent(loaded.Selected!));

        // A file written by an older version is refused by the step that cannot migrate it.
        stream.SetLength(0);
        CreateSerializer(0).Serialize(stream, root);
        stream.Position = 0;
        Assert.Throws<NotSupportedException>(() => CreateSerializer(2).Deserialize<TestRoot>(stream));
    }
}
