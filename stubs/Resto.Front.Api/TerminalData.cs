// Stands in for the front terminal's own data (restaurant, terminal, tables, users, catalogue,
// payment types, clients), read from a small XML file: TerminalData.xml, embedded in this assembly,
// or another file of the same shape given to Terminal.Start.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Stand.Entities;

namespace Resto.Front.Api.Stand
{
    internal sealed class TerminalData
    {
        public Restaurant Restaurant;
        public HostTerminal HostTerminal;
        public TerminalsGroup TerminalsGroup;
        public TerminalSettings Settings;
        public List<RestaurantSection> Sections = new List<RestaurantSection>();
        public List<Table> Tables = new List<Table>();
        public List<User> Users = new List<User>();
        public List<ProductGroup> Groups = new List<ProductGroup>();
        public List<Product> Products = new List<Product>();
        public List<GroupModifier> GroupModifiers = new List<GroupModifier>();
        public List<PaymentType> PaymentTypes = new List<PaymentType>();
        public List<Client> Clients = new List<Client>();

        public Product FindProduct(Guid id) => Products.FirstOrDefault(p => p.Id == id) ?? throw new EntityNotFoundException();

        public Product FindProductByNumber(string number) => Products.FirstOrDefault(p => p.Number == number) ?? throw new ArgumentException($"Нет продукта с номером {number}");

        public static TerminalData Load(string dataFile)
        {
            XElement root;
            if (dataFile != null)
                root = XElement.Load(dataFile);
            else
                using (var stream = typeof(TerminalData).Assembly.GetManifestResourceStream("Resto.Front.Api.Stand.TerminalData.xml"))
                    root = XElement.Load(stream);

            string A(XElement e, string name) => (string)e.Attribute(name);
            Guid Id(XElement e) => Guid.Parse(A(e, "id"));
            decimal Dec(XElement e, string name) => decimal.Parse(A(e, name), CultureInfo.InvariantCulture);
            int Int(XElement e, string name, int fallback) => A(e, name) == null ? fallback : int.Parse(A(e, name), CultureInfo.InvariantCulture);

            var data = new TerminalData();
            var r = root.Element("restaurant");
            data.Restaurant = new Restaurant { Name = A(r, "name"), CompanyName = A(r, "companyName"), DepartmentCode = A(r, "departmentCode") };
            var g = root.Element("terminalsGroup");
            data.TerminalsGroup = new TerminalsGroup { Id = Id(g), Name = A(g, "name") };
            var t = root.Element("terminal");
            data.HostTerminal = new HostTerminal { Id = Id(t), Name = A(t, "name") };
            data.Settings = new TerminalSettings { UICulture = CultureInfo.GetCultureInfo(A(t, "culture") ?? "ru-RU") };
            foreach (var e in root.Elements("section"))
            {
                var section = new RestaurantSection { Id = Id(e), Name = A(e, "name"), TerminalsGroup = data.TerminalsGroup };
                data.Sections.Add(section);
                foreach (var te in e.Elements("table"))
                    data.Tables.Add(new Table { Id = Id(te), Number = Int(te, "number", 0), Name = A(te, "name"), RestaurantSection = section });
            }
            foreach (var e in root.Element("users").Elements("user"))
                data.Users.Add(new User { Id = Id(e), Name = A(e, "name"), Pin = A(e, "pin"), Type = UserType.Position });
            foreach (var e in root.Element("groups").Elements("group"))
                data.Groups.Add(new ProductGroup { Id = Id(e), Name = A(e, "name") });
            foreach (var e in root.Element("products").Elements("product"))
                data.Products.Add(new Product
                {
                    Id = Id(e),
                    Number = A(e, "number"),
                    Name = A(e, "name"),
                    Price = Dec(e, "price"),
                    TaxPercent = A(e, "tax") == null ? (decimal?)null : Dec(e, "tax"),
                    GroupId = A(e, "group") == null ? (Guid?)null : Guid.Parse(A(e, "group")),
                    Scale = new ProductScale { DefaultSize = new ProductSize { Name = A(e, "size") ?? "" } },
                    IsSellingRestricted = (bool?)e.Attribute("restricted") ?? false,
                });
            foreach (var e in root.Element("modifierGroups").Elements("modifierGroup"))
                data.GroupModifiers.Add(new GroupModifier
                {
                    ProductGroup = data.Groups.First(x => x.Id == Guid.Parse(A(e, "group"))),
                    MinimumAmount = Int(e, "min", 0),
                    MaximumAmount = Int(e, "max", 1),
                    ProductIds = A(e, "forProducts").Split(',').Select(n => data.FindProductByNumber(n.Trim()).Id).ToList(),
                    Items = e.Elements("modifier").Select(m => (Data.Assortment.IChildModifier)new ChildModifier
                    {
                        Product = data.FindProductByNumber(A(m, "product")),
                        MaximumAmount = Int(m, "max", 1),
                        DefaultAmount = Int(m, "default", 0),
                    }).ToList(),
                });
            foreach (var e in root.Element("paymentTypes").Elements("paymentType"))
                data.PaymentTypes.Add(new PaymentType
                {
                    Id = Id(e),
                    Name = A(e, "name"),
                    Kind = (PaymentTypeKind)Enum.Parse(typeof(PaymentTypeKind), A(e, "kind")),
                    PaymentSystemKey = A(e, "key"),
                    IsCombinable = (bool?)e.Attribute("combinable") ?? true,
                });
            foreach (var e in root.Element("clients").Elements("client"))
                data.Clients.Add(new Client
                {
                    Id = Id(e),
                    Name = A(e, "name"),
                    CardNumber = A(e, "card"),
                    Phones = e.Elements("phone").Select(p => (Data.Brd.IPhone)new Phone { Value = p.Value, IsMain = (bool?)p.Attribute("main") ?? false }).ToList(),
                    Emails = e.Elements("email").Select(p => (Data.Brd.IEmail)new Email { Value = p.Value, IsMain = (bool?)p.Attribute("main") ?? false }).ToList(),
                });
            return data;
        }
    }
}
