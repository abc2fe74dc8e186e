create table dept(id integer primary key, name varchar(50) not null);
create table emp(empno int, dept_id int, ename nvarchar(40), salary decimal(10,2), primary key(empno));
create index ix_emp_dept on emp(dept_id);
create unique index uq_dept_name_id on dept(name, id);
insert into dept values (10, '财务部'), (20, '研发部'), (30, '市场&销售部');
insert into emp values (7369, 20, '张三', 800.5), (7499, 10, '李四', 1600), (7500, null, '王五', null);
