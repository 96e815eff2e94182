-- A small data set for the tests and the example: December 2026 on till M1 (shift 1) and M2 (shift 2).
insert into OperationsTable values
(1, 'Purchase', '+', '-', '+'),
(3, 'Sales', '+', '+', '+'),
(4, 'Sales Return', '-', '-', '-'),
(7, 'Cash Sales', '+', '+', '+'),
(20, 'Service', '+', '+', '+');
insert into UsersTable values (1, 'Ali'), (2, 'Sara');
insert into AccountsTable values (1, 'Cash'), (2, 'Customer');
insert into ItemsTable values
(1, 'A1', 'Apple', 'Apple EN', 1, 1, 1),
(2, 'B2', 'Bread', 'Bread EN', 2, 1, 2),
(3, 'C3', 'Cheese', 'Cheese EN', 1, 2, 1);
insert into TransactionsTable values
(1, 1, 1, 20261201, 'Purchase 1', 100, 15, 0, 0, 0, 1, 0, 1, 2026, 'M1', 1, 2, 1),
(2, 3, 10, 20261210, 'Sale 10', 38, 5.5, 1, 30, 13.5, 1, 7, 1, 2026, 'M1', 1, 1, 2),
(3, 3, 11, 20261211, 'Sale 11', 9, 1.25, 0.5, 10.25, 0, 2, 8, 2, 2026, 'M1', 1, 1, 2),
(4, 4, 12, 20261211, 'Return 12', 9, 1.25, 0.5, 0, 0, 1, 7, 1, 2026, 'M1', 1, 2, 1),
(5, 7, 13, 20261212, 'Cash sale 13', 24, 3.5, 0, 27.5, 0, 2, 7, 1, 2026, 'M2', 2, 1, 2),
(6, 20, 14, 20261212, 'Service 14', 50, 7.5, 2, 57.5, 0, 2, 8, 1, 2026, 'M2', 2, 1, 2);
insert into TransactionsDetailsTable values
(1, 1, 1, 500, 20261201, 1, 'A1', 'Apple', 'kg', 10, 6, 0, 6),
(2, 1, 1, 500, 20261201, 3, 'C3', 'Cheese', 'kg', 5, 8, 0, 8),
(3, 2, 3, 10, 20261210, 1, 'A1', 'Apple', 'kg', 2, 10, 1, 6),
(4, 2, 3, 10, 20261210, 2, 'B2', 'Bread', 'pc', 1, 20, 0, 12),
(5, 3, 3, 11, 20261211, 1, 'A1', 'Apple', 'kg', 1, 10, 1, 6),
(6, 4, 4, 12, 20261211, 1, 'A1', 'Apple', 'kg', 1, 10, 1, 6),
(7, 5, 7, 13, 20261212, 3, 'C3', 'Cheese', 'kg', 2, 12, 0, 8),
(8, 6, 20, 14, 20261212, 2, 'B2', 'Bread', 'pc', 2, 25, 0, null);
insert into STITMSTK values
(1, 20261130, 10, 12, 3, 4),
(2, 20261130, 5, 1, 10, 11),
(1, 20261031, 8, 2, 3, 3.5);
insert into ReservationsHD values
(1, '2026-12-10 00:00:00', 1, 50),
(2, '2026-12-11 00:00:00', 1, 25.5),
(3, '2026-12-11 00:00:00', 2, 100),
(4, '2026-12-12 00:00:00', 1, 10);
GO
