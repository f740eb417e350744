/*
 * Runs the SDK against one base station from start to finish. It attaches a station handler and a
 * result handler, then starts listening on the given port. It waits up to 30 seconds for the named
 * shop and station to come online. It then sends each tag ID a text, price, barcode, QR code and
 * image field and waits up to 30 more seconds for one result per tag. Both handlers are attached
 * before Start so that no early event is missed.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using telleLix.SDK.Core.Entity;
using telleLix.SDK.Core.Enum;

namespace telleLix.SDK.Core.Example
{
    /// <summary>
    /// Starts the SDK, waits for one station and sends each tag a text, a price, a barcode, a QR
    /// code and an image. Usage: dotnet run --project example -- PORT SHOP STATION TAGID...
    /// </summary>
    internal static class Program
    {
        private static int Main(string[] args)
        {
            // The run needs a port, a shop, a station and at least one tag ID; with fewer
            // arguments it exits with code 1.
            if (args.Length < 4)
            {
                Console.WriteLine("Usage: Example PORT SHOP STATION TAGID..., e.g. 1234 0001 01 04A1B2C3 04A1B2C4");
                return 1;
            }

            string shop = args[1];
            string station = args[2];
            string[] tagIds = args.Skip(3).ToArray();
            ManualResetEventSlim online = new ManualResetEventSlim();
            // The count is one per tag: with two tag IDs, the result handler must signal twice
            // before Wait returns true.
            CountdownEvent results = new CountdownEvent(tagIds.Length);

            Server.Instance.StationEventHandler += (sender, e) =>
            {
                Console.WriteLine($"Station {e.ShopCode}-{e.StationID} {(e.Online ? "online" : "offline")}, {e.IP}:{e.Port}");
                if (e.Online && e.ShopCode == shop && e.StationID == station) online.Set();
            };
            Server.Instance.ResultEventHandler += (sender, e) =>
            {
                foreach (ResultEntity r in e.ResultList)
                {
                    Console.WriteLine($"Result: tag {r.TagID}, token {r.Token}, {r.TagStatus}, {r.PowerValue} V ({r.PowerLevel}), signal {r.Signal}, {r.Temperature} °C");
                    // CountdownEvent.Signal throws once the count is zero, so any results beyond
                    // the tag count are only printed.
                    if (results.CurrentCount > 0) results.Signal();
                }
            };

            // int.Parse throws if the port is not a number; the outcome of Start is printed but
            // does not stop the run.
            Console.WriteLine($"Start: {Server.Instance.Start(int.Parse(args[0]))}");
            if (!online.Wait(TimeSpan.FromSeconds(30)))
            {
                Console.WriteLine($"Station {shop}-{station} did not come online.");
                return 2;
            }

            // Token i + 1 numbers the tags from 1, so the token printed with each result shows
            // which tag it answers. The QR field takes the first two characters of each ID, so
            // every ID needs at least two.
            List<TagEntity> tags = tagIds.Select((id, i) => new TagEntity
            {
                TagID = id,
                Token = i + 1,
                DataList = new List<DataEntity>
                {
                    new TextEntity("16") { Data = "Apples", Top = 4, Left = 4 },
                    new PriceEntity("p32_16px") { Data = "$1.99", Top = 24, Left = 4 },
                    new BarcodeEntity("Code128") { Data = "12345678", Top = 60, Left = 4 },
                    new QrcodeEntity("Qrcode", id.Substring(0, 2)) { Data = "Apples 1.99", Size = 42, Top = 4, Left = 200 },
                    new ImageEntity("Image") { Data = Circle(), Top = 60, Left = 200 }
                }
            }).ToList();

            Console.WriteLine($"Send: {Server.Instance.Send(shop, station, tags)}");
            // The exit code is 0 whether or not every result arrived.
            Console.WriteLine(results.Wait(TimeSpan.FromSeconds(30)) ? "All results are in." : "No results after 30 seconds.");
            return 0;
        }

        /// <summary>
        /// A black circle on white, drawn in code.
        /// </summary>
        private static Bitmap Circle()
        {
            Bitmap bitmap = new Bitmap(48, 48);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.White);
                graphics.FillEllipse(Brushes.Black, 4, 4, 40, 40);
            }
            return bitmap;
        }
    }
}
