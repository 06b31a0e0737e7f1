/*
 * Exercises the custom data and chat operations of the V30 client against the server process
 * shared by this class. The custom data tests add, replace and remove per-object records singly
 * and in batches, then page through every record by sync position. The chat test checks private
 * delivery and the 30-message window. Records and messages stay on the server between tests, so
 * the custom data tests use fresh object Guids and the chat test counts from the highest message
 * id already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Siemens.Automation.Project.Server.ServiceContract;
using Xunit;

namespace Siemens.Automation.Tests.ProjectServer
{
    /// <summary>
    /// Jobs 8 and 9: custom data of the project objects, and the project chat.
    /// </summary>
    public class CustomdataAndChatTests : IClassFixture<ProjectServerFixture>
    {
        /// <summary>
        /// One instance serves every test of the class, so what one test stores is visible to the
        /// others.
        /// </summary>
        private readonly ProjectServerFixture m_Fixture;

        public CustomdataAndChatTests(ProjectServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void Custom_data_is_added_replaced_read_by_object_and_removed()
        {
            var client = m_Fixture.Client;
            Guid motor = Guid.NewGuid(), valve = Guid.NewGuid(), pump = Guid.NewGuid();

            // The returned id must match the Id of the record read back next.
            long first = client.AddCustomdata(new CustomdataDo { Guid = motor, Customdata = "speed=3" });
            var current = client.GetCustomdata(motor).Single();
            Assert.Equal("speed=3", current.Customdata);
            Assert.Equal(first, current.Id);

            // An object keeps one record: a write based on the current one replaces it, a write
            // based on an older one is refused.
            Assert.True(client.AddCustomdata(new CustomdataDo { Id = current.Id, Guid = motor, Customdata = "speed=4" }) > first);
            // Id 0 is older than the current record, so the add returns 0 instead of a new id, and
            // speed=4 stays stored.
            Assert.Equal(0, client.AddCustomdata(new CustomdataDo { Id = 0, Guid = motor, Customdata = "stale" }));
            Assert.Equal("speed=4", client.GetCustomdata(motor).Single().Customdata);

            // Valve and pump have no record yet, so each batch entry creates one.
            client.BatchAddCustomdata(new[]
            {
                new CustomdataDo { Guid = valve, Customdata = "open" },
                new CustomdataDo { Guid = pump, Customdata = "on" },
            });
            // The subset also lists replaced records, with empty data.
            Assert.Equal(new[] { "on", "open", "speed=4" }, client.GetCustomdataSubset(new[] { motor, valve, pump }).Select(c => c.Customdata).Where(c => c != "").OrderBy(x => x).ToArray());

            // A removed object has no data left (reads may give an empty placeholder record).
            client.RemoveCustomdata(motor);
            Assert.DoesNotContain(client.GetCustomdata(motor), c => c.Customdata != "");
            // The records read back go straight into the batch removal, so it is given their
            // current ids.
            client.BatchRemoveCustomdata(client.GetCustomdataSubset(new[] { valve, pump }));
            Assert.DoesNotContain(client.GetCustomdataSubset(new[] { motor, valve, pump }), c => c.Customdata != "");
        }

        [Fact]
        public void All_custom_data_is_read_page_by_page()
        {
            var client = m_Fixture.Client;
            // More than one page (1024 records) of objects.
            var added = Enumerable.Range(0, 1500).Select(i => new CustomdataDo { Guid = Guid.NewGuid(), Customdata = "level=" + i }).ToArray();
            // At 1024 per page these 1500 records alone need two pages (1024 and 476), and more
            // with records from other tests.
            client.BatchAddCustomdata(added);

            var read = new List<CustomdataDo>();
            int pages = 0;
            // Each page's LastSyncPosition becomes the position of the next request, starting from
            // 0.
            long position = 0;
            CustomdataPageDo page;
            // The loop continues while more pages follow or the last page only pointed elsewhere;
            // the 100-page cap ends it if the server keeps failing.
            do
            {
                // A position below the lowest record gives an unsuccessful page that points at it.
                page = client.GetNextCustomdataPage(position);
                // An unsuccessful page is not counted, because it brings only a position to
                // continue from.
                if (page.Succeeded)
                {
                    read.AddRange(page.Records);
                    pages++;
                }
                position = page.LastSyncPosition;
            }
            while ((page.HasMore || !page.Succeeded) && pages < 100);

            Assert.True(pages >= 2);
            // ToDictionary throws on a repeated Guid, so this also checks that each object appears
            // once among the records with data.
            var byObject = read.Where(c => c.Customdata != null).ToDictionary(c => c.Guid, c => c.Customdata);
            Assert.All(added, c => Assert.Equal(c.Customdata, byObject[c.Guid]));
            // Ids must be distinct across all pages, so no record is delivered twice.
            Assert.Equal(read.Count, read.Select(c => c.Id).Distinct().Count());
        }

        [Fact]
        public void Chat_keeps_the_last_30_messages_and_shows_private_ones_only_to_their_users()
        {
            var client = m_Fixture.Client;
            // This is the highest id alice can already see, or 0 on an empty chat.
            int start = client.ChatGet(0, "alice").Select(m => m.Id).DefaultIfEmpty(0).Max();
            int toBob = client.ChatPut(new ChatMessageDo { FromUser = "alice", ToUser = "bob", Text = "psst" });
            // Bob, the addressee, sees the private message, while carol gets nothing after start.
            Assert.Equal(new[] { "psst" }, client.ChatGet(start, "bob").Select(m => m.Text).ToArray());
            Assert.Empty(client.ChatGet(start, "carol"));

            // 35 public messages exceed the 30 kept, so the first 5 of them drop out, together
            // with everything before them.
            var ids = Enumerable.Range(1, 35).Select(i => client.ChatPut(new ChatMessageDo { FromUser = "alice", Text = "message " + i })).ToArray();

            var kept = client.ChatGet(0, "carol").ToArray();
            Assert.Equal(30, kept.Length);
            // The kept messages are ids[5] through ids[34], in posting order.
            Assert.Equal(ids.Skip(5), kept.Select(m => m.Id));
            Assert.Equal("message 35", kept.Last().Text);
            // Every kept id is newer than the private message, so that message has left the
            // window.
            Assert.All(kept, m => Assert.True(m.Id > toBob));
            // Reading after ids[32] returns only ids[33] and ids[34], so the message at the given
            // id itself is excluded.
            Assert.Equal(ids.Skip(33), client.ChatGet(ids[32], "carol").Select(m => m.Id));
        }
    }
}
