// Stands in for the billing SDK Valdedor.Purchasing. Only its namespace so far, which Inventory.cs
// names in a using line; the SDK's types come with the issues that buy things.
namespace Valdedor.Purchasing
{
}
