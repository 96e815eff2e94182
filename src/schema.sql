-- Schema of the point-of-sale and accounts database that the report queries read.
-- Batches are separated by GO lines.
create table OperationsTable (
    Operation_ID int primary key,
    Operation_Ar_Name nvarchar(100),
    Operation_Type char(1),
    BOX_Affect char(1),
    VATOPR char(1)
)
GO
create table UsersTable (
    id int primary key,
    Full_Name nvarchar(100)
)
GO
create table AccountsTable (
    Ac_ID int primary key,
    Ac_Name nvarchar(100)
)
GO
create table ItemsTable (
    ID int primary key,
    ItemCode nvarchar(50),
    ItemDescription nvarchar(200),
    ItemDescription_En nvarchar(200),
    sup_id int,
    Company_ID int,
    Group_ID int
)
GO
create table TransactionsTable (
    Transaction_ID int primary key,
    Operation_ID int references OperationsTable (Operation_ID),
    Transaction_No int,
    Transaction_Dates int,
    Transaction_Title nvarchar(200),
    Transaction_Amount decimal(18, 2),
    VATLIN decimal(18, 2),
    TAX1AMT decimal(18, 2),
    Cash_Amount decimal(18, 2),
    Card_Amount decimal(18, 2),
    User_ID int references UsersTable (id),
    SALCODE int,
    book_id int,
    ISSYEAR int,
    MCNO nvarchar(20),
    shiftDAY int,
    Dt_Ac_ID int references AccountsTable (Ac_ID),
    Cr_Ac_ID int references AccountsTable (Ac_ID)
)
GO
create table TransactionsDetailsTable (
    ID int primary key,
    Transaction_ID int references TransactionsTable (Transaction_ID),
    Operation_ID int references OperationsTable (Operation_ID),
    INVNO int,
    ISSDAT int,
    item_id int references ItemsTable (ID),
    item_code nvarchar(50),
    itmname nvarchar(200),
    UNTNAME nvarchar(50),
    Item_qty decimal(18, 3),
    Item_Price decimal(18, 2),
    Item_Discount decimal(18, 2),
    Item_Cost decimal(18, 2)
)
GO
create table STITMSTK (
    ITMID int references ItemsTable (ID),
    CALDAT int,
    InQty decimal(18, 3),
    OutQty decimal(18, 3),
    BCOST decimal(18, 2),
    LCOST decimal(18, 2),
    primary key (ITMID, CALDAT)
)
GO
create table ReservationsHD (
    Reservation_ID int primary key,
    Reservation_Date datetime,
    Reservation_Status int,
    Reservation_Earnest decimal(18, 2)
)
GO
create view QTransactions as
select t.Transaction_ID, t.Operation_ID, t.Transaction_No, t.Transaction_Dates, t.Transaction_Title,
    t.Transaction_Amount, t.VATLIN, t.SALCODE, dt.Ac_Name as Dt_Ac_Name, cr.Ac_Name as Cr_Ac_Name
from TransactionsTable t
left join AccountsTable dt on dt.Ac_ID = t.Dt_Ac_ID
left join AccountsTable cr on cr.Ac_ID = t.Cr_Ac_ID
GO
create view QTransactionReport as
select h.Transaction_ID, h.Operation_ID, h.Transaction_Dates, h.User_ID, u.Full_Name, h.ISSYEAR, h.MCNO,
    h.shiftDAY, d.item_code as Item_Code, i.ItemDescription, i.ItemDescription_En, d.Item_qty, d.Item_Price,
    d.Item_Discount
from TransactionsTable h
join TransactionsDetailsTable d on d.Transaction_ID = h.Transaction_ID
join ItemsTable i on i.ID = d.item_id
join UsersTable u on u.id = h.User_ID
GO
create procedure sp_POS_ItemSales @FromDate int, @ToDate int, @CompanyNo int
as
select i.ItemCode, i.ItemDescription, sum(d.Item_qty) as Qty, sum(d.Item_qty * (d.Item_Price - d.Item_Discount)) as Amount
from TransactionsDetailsTable d, ItemsTable i
where d.item_id = i.ID and d.Operation_ID = 3 and d.ISSDAT between @FromDate and @ToDate and i.Company_ID = @CompanyNo
group by i.ItemCode, i.ItemDescription
GO
create procedure sp_SalesSummaryByItem @FDate int, @TDate int, @CompanyID int, @GroupID int
as
select i.ItemCode, i.ItemDescription, sum(d.Item_qty) as Qty, sum(d.Item_qty * (d.Item_Price - d.Item_Discount)) as Amount
from TransactionsDetailsTable d, ItemsTable i
where d.item_id = i.ID and d.Operation_ID = 3 and d.ISSDAT between @FDate and @TDate and i.Company_ID = @CompanyID
    and i.Group_ID = @GroupID
group by i.ItemCode, i.ItemDescription
GO
create procedure sp_SupplierSalesReport @FDate int, @TDate int, @CompanyID int, @SupplierID int, @Year int,
    @GroupID int, @PurchaseInvNo int
as
select i.ItemCode, i.ItemDescription, sum(d.Item_qty) as Qty, sum(d.Item_qty * (d.Item_Price - d.Item_Discount)) as Amount
from TransactionsTable h, TransactionsDetailsTable d, ItemsTable i
where h.Transaction_ID = d.Transaction_ID and d.item_id = i.ID and d.Operation_ID = 3
    and d.ISSDAT between @FDate and @TDate and h.ISSYEAR = @Year and i.Company_ID = @CompanyID
    and i.Group_ID = @GroupID and i.sup_id = @SupplierID
    and i.ID in (select p.item_id from TransactionsDetailsTable p where p.Operation_ID = 1 and p.INVNO = @PurchaseInvNo)
group by i.ItemCode, i.ItemDescription
GO
