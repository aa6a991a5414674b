/*
 * Checks ScanNumMenu.GetEntries at two entries, each with its expected scan id, category,
 * description and privilege. The first entry is taken by position, so reordering the menu breaks
 * the test, while the CIVCallRange80 entry is found by scan id.
 */
using System;
using ManagedCodeUtil;
using Xunit;

namespace SelmeRen.Tests
{
    public class ScanMenuTests
    {
        [Fact]
        public void GetEntriesGivesTheMenuWithCategoryDescriptionAndPrivilege()
        {
            ScanNumMenu.scannummenuentry[] entries = ScanNumMenu.GetEntries();

            ScanNumMenu.scannummenuentry first = entries[0];
            Assert.Equal(ScanID.TopPointGainers, first.scannum_);
            Assert.Equal("Basic Scan", first.category_);
            Assert.Equal("Top Point Gainers", first.description_);
            Assert.Equal(Privileges.TRADESEEKER_SCANS_BASIC, first.privileges_);

            ScanNumMenu.scannummenuentry civ = Array.Find(entries, e => e.scannum_ == ScanID.CIVCallRange80);
            Assert.Equal("Advanced Scan", civ.category_);
            Assert.Equal("CIV Call Range > 80", civ.description_);
            Assert.Equal(Privileges.TRADESEEKER_SCANS_OPTIONS_FULL, civ.privileges_);
        }
    }
}
