// Binds a label to two people's names and keeps a live query over a collection, printing both as
// their sources change.
using System;
using System.ComponentModel;
using Jaldelor;
using Jaldelor.Dependency;
using Jaldelor.Dependency.Collections;

class Person : INotifyPropertyChanged
{
	private string name;
	public string Name
	{
		get { return name; }
		set { name = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name))); }
	}
	public event PropertyChangedEventHandler PropertyChanged;
}

class Label
{
	public string Text { get; set; }
}

static class Program
{
	static void Main()
	{
		var first = new Person { Name = "Ada" };
		var second = new Person { Name = "Alan" };
		var label = new Label();
		// Bind writes the joined names into label.Text at once and again whenever either person
		// raises PropertyChanged, so this prints "Ada & Alan", then "Ada & Grace".
		DependencyFactory.Bind(() => label.Text, () => first.Name + " & " + second.Name);
		Console.WriteLine("label: " + label.Text);
		second.Name = "Grace";
		Console.WriteLine("label after second.Name = \"Grace\": " + label.Text);

		var numbers = new ObservableCollection<int>(1, 2, 3);
		// The query stays live: 20, 30; then 20, 30, 40 after Add(4); 30, 40 after Remove(2); and
		// empty after Clear().
		var query = from n in numbers where n > 1 select n * 10;
		Console.WriteLine("query over 1, 2, 3: " + string.Join(", ", query));
		numbers.Add(4);
		Console.WriteLine("after Add(4): " + string.Join(", ", query));
		numbers.Remove(2);
		Console.WriteLine("after Remove(2): " + string.Join(", ", query));
		numbers.Clear();
		Console.WriteLine("after Clear(): [" + string.Join(", ", query) + "]");
	}
}
